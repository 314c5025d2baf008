/*
 * Hands out a new console logger on each CreateLogger call, passing on the formatter chosen at
 * construction or the default string formatter. Any two ConsoleLoggerProviders compare equal
 * whatever their formatters, and hashing by type keeps the hash consistent with that.
 */
using BelvaZo.ProvidedLoggerUtil.Types;
using BelvaZo.ProvidedLoggerUtil.Types.Console;
using System;

namespace BelvaZo.ProvidedLoggerUtil
{
    [Serializable]
    public class ConsoleLoggerProvider: ILoggerProvider, IEquatable<ILoggerProvider>, IEquatable<ConsoleLoggerProvider>
    {
        public ConsoleLoggerProvider() : this(DefaultStringFormatter.Instance) { }

        public ConsoleLoggerProvider(IFormatter<string> formatter)
        {
            this.Formatter = formatter;
        }

        private IFormatter<string> Formatter { get; }

        public IProvidedLogger CreateLogger(bool includeScope)
        {
            return ConsoleLogger.Create(includeScope, this.Formatter);
        }

        /// <summary>
        /// Being non-null alone decides equality; the formatter is not compared.
        /// </summary>
        public bool Equals(ConsoleLoggerProvider other) => other != null;
    
        public bool Equals(ILoggerProvider other) => this.Equals(other as ConsoleLoggerProvider);

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ConsoleLoggerProvider)obj);
        }

        public override int GetHashCode() => this.GetType().GetHashCode();
    }
}
