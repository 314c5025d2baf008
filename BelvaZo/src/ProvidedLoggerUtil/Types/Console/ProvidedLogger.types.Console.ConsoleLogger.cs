/*
 * Each event is formatted to one line on Console.Out, and Flush flushes Console.Out. The logger
 * owns no resources, so Initialize and DisposeInner do nothing. Two ConsoleLoggers are equal when
 * IncludeScope matches.
 */
using BelvaZo.ProvidedLoggerUtil.Types;
using System;

namespace BelvaZo.ProvidedLoggerUtil.Types.Console
{
    internal class ConsoleLogger: AProvidedLogger, IEquatable<ConsoleLogger>
    {
        private ConsoleLogger(IFormatter<string> formatter, bool includeScope)
            : base(includeScope)
        {
            this.Formatter = formatter;
        }

        private IFormatter<string> Formatter { get; }

        public static IProvidedLogger Create(bool includeScope, IFormatter<string> formatter)
            => new ConsoleLogger(formatter, includeScope);

        public override void Flush() => System.Console.Out.Flush();

        public override void Initialize()
        {
            //Do nothing
        }

        public override void Write(LogEventInfo logEvent) => System.Console.Out.WriteLine(this.Formatter.Format(logEvent));

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            // Requires the exact same runtime type before comparing fields.
            return obj.GetType() == this.GetType() && Equals((ConsoleLogger)obj);
        }

        /// <summary>
        /// A constant hash stays consistent with equality on IncludeScope alone, since equal
        /// instances always share it.
        /// </summary>
        public override int GetHashCode() => 0;

        public override bool Equals(IProvidedLogger other)
        {
            if (other is null)
                return false;

            return other is ConsoleLogger consoleLogger && this.Equals(consoleLogger);
        }

        public bool Equals(ConsoleLogger other)
        {
            if (other is null)
                return false;

            // The formatter is not compared.
            return this.IncludeScope == other.IncludeScope;
        }

        protected override void DisposeInner() { }
    }
}
