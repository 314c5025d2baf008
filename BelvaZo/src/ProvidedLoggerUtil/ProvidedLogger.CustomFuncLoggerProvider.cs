/*
 * Wraps a caller-supplied LogFunc as a logger provider. Loggers come from a LoggerProviderFactory,
 * which reuses its shared logger while it can and otherwise builds a new CustomFuncLogger tagged
 * with this provider's name. Equality and hashing use the name only, so two providers with the
 * same name but different functions compare equal.
 */
using System;
using BelvaZo.ProvidedLoggerUtil.Types;
using BelvaZo.ProvidedLoggerUtil.Types.Custom;

namespace BelvaZo.ProvidedLoggerUtil
{
    public class CustomFuncLoggerProvider: ILoggerProvider, IEquatable<ILoggerProvider>, IEquatable<CustomFuncLoggerProvider>
    {
        public CustomFuncLoggerProvider(string name, LogFunc logFunc): this(DefaultStringFormatter.Instance, name, logFunc){}

        public CustomFuncLoggerProvider(IFormatter<string> formatter, string name, LogFunc logFunc)
        {
            this.Name = name;
            // The function is required; the name may be null, which the hash maps to 0.
            this.LogFunc = logFunc ?? throw new ArgumentNullException(nameof(logFunc));
            this.Factory = new LoggerProviderFactory<string>(CreateNew, formatter);
        }

        private LoggerProviderFactory<string> Factory { get; }
        private string Name { get; }
        private LogFunc LogFunc { get; }

        public IProvidedLogger CreateLogger(bool includeScope) => this.Factory.GetOrCreate(includeScope);

        /// <summary>
        /// The lambda reads this.LogFunc on every call, and the logger's null-out on dispose clears
        /// only its own copy of this closure, not the provider's function.
        /// </summary>
        private IProvidedLogger CreateNew(IFormatter<string> formatter, bool includeScope) =>
            CustomFuncLogger.Create(includeScope, this.Name, (identifier, message) => { this.LogFunc(identifier, message); }, formatter);

        public bool Equals(CustomFuncLoggerProvider other) =>
            other != null && this.Name == other.Name;

        public bool Equals(ILoggerProvider other) => this.Equals(other as CustomFuncLoggerProvider);

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CustomFuncLoggerProvider)obj);
        }

        public override int GetHashCode() => this.Name?.GetHashCode() ?? 0;
    }
}
