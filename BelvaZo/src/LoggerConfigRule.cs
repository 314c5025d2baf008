/*
 * Describes one configuration rule: a minimum level, a category, two flags and the providers that
 * create the loggers it feeds. Equality compares the level, category, flags and the provider set
 * regardless of order, while the hash uses only the values other than the providers, so equal
 * rules still hash alike. AggregateLogger.Create asks each rule for loggers through CreateLoggers
 * and registers them for the rule's level and every level above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo
{
    [Serializable]
    public class LoggerConfigRule : IEquatable<LoggerConfigRule>
    {
        private LoggerConfigRule(LogLevel logLevel, ILoggerCategory category, bool includeSubLevels, bool includeScope, IEnumerable<ILoggerProvider> loggerProviders)
        {
            LogLevel = logLevel;
            Category = category;
            IncludeSubLevels = includeSubLevels;
            IncludeScope = includeScope;

            // The providers are copied into a new list, so later changes to the caller's sequence
            // do not reach the rule.
            LoggerProviders = loggerProviders.ToList();
        }

        private LoggerConfigRule()
        {
            LoggerProviders = new List<ILoggerProvider>();
        }

        public LogLevel LogLevel { get; }

        /// <summary>
        /// Marked NonSerialized, so serialization does not write it. Equals copes with a null list
        /// on either side.
        /// </summary>
        [field: NonSerialized] internal List<ILoggerProvider> LoggerProviders { get; }

        public ILoggerCategory Category { get; }

        public bool IncludeSubLevels { get; }

        public bool IncludeScope { get; }

        /// <summary>
        /// Wraps the single provider in a list. A null provider throws here rather than later in
        /// CreateLoggers.
        /// </summary>
        public static LoggerConfigRule Create(LogLevel logLevel, ILoggerCategory category, bool includeSubLevels, bool includeScope, ILoggerProvider loggerProvider)
        {
            if (loggerProvider == null)
            {
                throw new ArgumentNullException(nameof(loggerProvider));
            }

            return Create(logLevel, category, includeSubLevels, includeScope, new List<ILoggerProvider>() { loggerProvider });
        }

        public static LoggerConfigRule Create(LogLevel logLevel, ILoggerCategory category, bool includeSubLevels, bool includeScope, IEnumerable<ILoggerProvider> loggerProviders)
        {
            if (loggerProviders == null)
            {
                throw new ArgumentNullException(nameof(loggerProviders));
            }

            return new LoggerConfigRule(logLevel, category, includeSubLevels, includeScope, loggerProviders);
        }

        public bool Equals(LoggerConfigRule other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (!EqualsIgnoringProviders(other))
            {
                return false;
            }

            if (this.LoggerProviders == null)
            {
                return other.LoggerProviders == null;
            }

            if (other.LoggerProviders == null)
            {
                return false;
            }

            if (this.LoggerProviders.Count == other.LoggerProviders.Count)
            {
                // Requires the same count and that every provider of this rule is found in the
                // other's list by that provider's Equals, so the order of providers does not
                // matter.
                return this.LoggerProviders.All(other.LoggerProviders.Contains);
            }

            return false;
        }

        /// <summary>
        /// Compares level, category and both flags, the values GetHashCode hashes.
        /// </summary>
        internal bool EqualsIgnoringProviders(LoggerConfigRule other)
        {
            return Equals(this.LogLevel, other.LogLevel) &&
                   Equals(this.Category, other.Category) &&
                   this.IncludeSubLevels == other.IncludeSubLevels &&
                   this.IncludeScope == other.IncludeScope;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == this.GetType() && Equals((LoggerConfigRule)obj);
        }

        /// <summary>
        /// Providers are left out, so rules that Equals treats as equal, whatever their provider
        /// order, get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (this.LogLevel != null ? this.LogLevel.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.Category != null ? this.Category.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.IncludeSubLevels.GetHashCode());
                hashCode = (hashCode * 397) ^ (this.IncludeScope.GetHashCode());
                return hashCode;
            }
        }

        internal IEnumerable<IProvidedLogger> CreateLoggers()
        {
            // Deferred: each enumeration calls CreateLogger again on every provider, passing this
            // rule's IncludeScope flag. AggregateLogger.Create enumerates it once per registered
            // level.
            return LoggerProviders.Select(loggerProvider => loggerProvider.CreateLogger(this.IncludeScope));
        }
    }
}
