/*
 * Hands each formatted event to a delegate together with a fixed identifier. Disposal drops the
 * delegate, after which writes do nothing. Equality and hashing combine IncludeScope from the base
 * class with the identifier.
 */
using System;

namespace BelvaZo.ProvidedLoggerUtil.Types.Custom
{
    internal class CustomFuncLogger: AProvidedLogger
    {
        private CustomFuncLogger(bool includeScope, string identifier, LogFunc logMethod, IFormatter<string> formatter)
            : base(includeScope)
        {
            this.Identifier = identifier;
            this.LogMethod = logMethod;
            this.Formatter = formatter;
        }

        private string Identifier { get; }
        private LogFunc LogMethod { get; set; }
        private IFormatter<string> Formatter { get; }

        public static IProvidedLogger Create(bool includeScope, string identifier, LogFunc logMethod, IFormatter<string> formatter)
        {
            // Only the formatter is checked; identifier and delegate may be null.
            if (formatter == null) throw new System.ArgumentNullException(nameof(formatter));
            return new CustomFuncLogger(includeScope, identifier, logMethod, formatter);
        }

        public override bool Equals(IProvidedLogger other)
        {
            if (other is CustomFuncLogger customFuncLogger)
                return this.Equals(customFuncLogger);

            return false;
        }

        public override void Initialize() { }
        public override void Flush() { }

        /// <summary>
        /// With a null delegate the null-conditional call skips its arguments too, so nothing is
        /// formatted after disposal.
        /// </summary>
        public override void Write(LogEventInfo logEvent)
            => this.LogMethod?.Invoke(this.Identifier, this.Formatter.Format(logEvent));

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            return obj.GetType() == this.GetType() && Equals((CustomFuncLogger)obj);
        }

        /// <summary>
        /// Combines the base IncludeScope hash with the identifier's, null counting as 0, matching
        /// the fields Equals compares.
        /// </summary>
        public override int GetHashCode()
            => (base.GetHashCode() * 397) ^ (Identifier != null ? Identifier.GetHashCode() : 0);

        protected override void DisposeInner() => this.LogMethod = null;

        /// <summary>
        /// base.Equals binds to the protected AProvidedLogger overload, which compares
        /// IncludeScope.
        /// </summary>
        private bool Equals(CustomFuncLogger other) =>
            base.Equals(other) && Identifier == other.Identifier;
    }
}
