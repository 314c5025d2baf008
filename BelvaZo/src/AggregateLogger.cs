/*
 * Builds one logger for a category and optional extra name from the configuration's rules, then
 * routes each event to the provided loggers registered for its level and to any that the event's
 * scope adds. Create groups loggers per level and derives the level flags, which a LoggerHelper
 * holds. The Trace to Fatal methods check those flags or the scope, build a LogEventInfo and pass
 * it to Log, which merges, de-duplicates and writes. Failures in single provided loggers are
 * gathered and rethrown together as one AggregateException once all have been tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil.Types;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable ParameterTypeCanBeEnumerable.Global

namespace BelvaZo
{
    internal class AggregateLogger : ILogger
    {
        /// <summary>
        /// Reached through Create and the nested EmptyLogger. Name is computed once here from the
        /// category and the extra name.
        /// </summary>
        protected AggregateLogger(ILoggerCategory category, string additionalName, Dictionary<LogLevel, List<IProvidedLogger>> providedLoggers, LoggerHelper loggerHelper)
        {
            Name = CreateName(category, additionalName);
            Category = category;
            AdditionalName = additionalName;
            ProvidedLoggers = providedLoggers;

            _loggerHelper = loggerHelper;
        }

        public string Name { get; }

        public ILoggerCategory Category { get; }

        public string AdditionalName { get; }

        public bool IsTraceEnabled => _loggerHelper.IsTraceEnabled;

        public bool IsDebugEnabled => _loggerHelper.IsDebugEnabled;

        public bool IsInfoEnabled => _loggerHelper.IsInfoEnabled;

        public bool IsWarnEnabled => _loggerHelper.IsWarnEnabled;

        public bool IsErrorEnabled => _loggerHelper.IsErrorEnabled;

        public bool IsFatalEnabled => _loggerHelper.IsFatalEnabled;

        /// <summary>
        /// Maps each level to the provided loggers that receive events at that level. A logger from
        /// a rule appears under its rule's level and under every level comparing above it.
        /// EmptyLogger passes null here.
        /// </summary>
        internal Dictionary<LogLevel, List<IProvidedLogger>> ProvidedLoggers { get; }

        /// <summary>
        /// Not readonly because Dispose replaces it with LoggerHelper.AllDisabled, after which
        /// every IsXEnabled property and IsEnabled read from the disabled helper.
        /// </summary>
        private LoggerHelper _loggerHelper;

        public static AggregateLogger Create(LoggerCacheKey cacheKey, ILoggerConfiguration configuration)
        {
            // Without a configuration, a logger is returned whose IsEnabled is always false and
            // whose Log drops every event.
            if (configuration == null)
            {
                return EmptyLogger.Create();
            }

            var category = cacheKey.Category;
            var additionalName = cacheKey.AdditionalName;

            // Materialized because the rules are enumerated twice: once in the registration loop
            // and once in the Off check below.
            var rules = configuration.GetRules(category).ToList();

            // Every level gets an empty list first, so ProvidedLoggers[level] in GetTargetsFor
            // finds a key even for levels that no rule covers.
            var providedLoggersPerLogLevel = new Dictionary<LogLevel, List<IProvidedLogger>>();
            foreach (var logLevel in LogLevel.AllLogLevels)
            {
                providedLoggersPerLogLevel[logLevel] = new List<IProvidedLogger>();
            }

            // Starts at MaxLevel and falls to the lowest level of any rule. With no rules it stays
            // at MaxLevel, and the flags below derive from that.
            var lowestLogLevel = LogLevel.MaxLevel;

            foreach (var configRule in rules)
            {
                // A rule registers its loggers for its own level and for every level comparing
                // above it.
                foreach (var levelToRegister in LogLevel.AllLogLevels.Where(level => level >= configRule.LogLevel))
                {
                    // CreateLoggers is deferred and is enumerated again for each level, so the
                    // rule's providers are asked for loggers once per registered level, not once
                    // per rule.
                    var createdLoggers = configRule.CreateLoggers().ToList();
                    providedLoggersPerLogLevel[levelToRegister].AddRange(createdLoggers);
                }

                lowestLogLevel = configRule.LogLevel < lowestLogLevel ? configRule.LogLevel : lowestLogLevel;
            }

            var isEnabled = true;
            var isTraceEnabled = false;
            var isDebugEnabled = false;
            var isInfoEnabled = false;
            var isWarnEnabled = false;
            var isErrorEnabled = false;
            var isFatalEnabled = false;
            // Logging is disabled outright only when the lowest level is Off and no rule is above
            // Off. Worked case: with rules at Error and Info, lowestLogLevel ends at Info, and
            // each flag below is true exactly when its level compares at or above Info.
            if (lowestLogLevel == LogLevel.Off && !rules.Any(rule => rule.LogLevel > LogLevel.Off))
            {
                isEnabled = false;
            }
            else
            {
                isTraceEnabled = LogLevel.Trace >= lowestLogLevel;
                isDebugEnabled = LogLevel.Debug >= lowestLogLevel;
                isInfoEnabled = LogLevel.Info >= lowestLogLevel;
                isWarnEnabled = LogLevel.Warn >= lowestLogLevel;
                isErrorEnabled = LogLevel.Error >= lowestLogLevel;
                isFatalEnabled = LogLevel.Fatal >= lowestLogLevel;
            }

            // The helper keeps these flags and answers IsEnabled(level) from them until Dispose
            // swaps it out.
            var loggerHelper = LoggerHelper.Create(isEnabled, isTraceEnabled, isDebugEnabled, isInfoEnabled, isWarnEnabled, isErrorEnabled, isFatalEnabled);
            return new AggregateLogger(category, additionalName, providedLoggersPerLogLevel, loggerHelper);
        }

        public void Dispose()
        {
            // Flush runs first, while the provided loggers are still registered. The helper is
            // then swapped, so level checks report disabled from here on. A failure, of the flush
            // or of a provided logger's disposal, is rethrown only once all of them are disposed.
            var innerExceptions = new List<Exception>();
            try
            {
                Flush();
            }
            catch (Exception ex)
            {
                innerExceptions.Add(ex);
            }

            _loggerHelper = LoggerHelper.AllDisabled;

            // Flush returns at the same check, so nothing has failed when this returns.
            if (ProvidedLoggers == null || !ProvidedLoggers.Any())
            {
                return;
            }

            // Null entries are skipped. A logger registered under several levels appears once per
            // level in this sequence. The failures DisposeEach returns are added to any flush
            // failure.
            innerExceptions.AddRange(LoggerFactory.DisposeEach(ProvidedLoggers.Values.SelectMany(providedLoggerList => providedLoggerList)
                                                                                      .Where(logger => logger != null)));
            // Clearing the dictionary makes later Flush calls, and a second Dispose, return at
            // their empty check.
            ProvidedLoggers.Clear();

            if (innerExceptions.Any())
            {
                throw new AggregateException("Exception occured during AggregateLogger.Dispose", innerExceptions);
            }
        }

        /// <summary>
        /// Virtual so that EmptyLogger can report false regardless of its helper.
        /// </summary>
        public virtual bool IsEnabled(LogLevel level)
        {
            return _loggerHelper.IsEnabled(level);
        }

        public virtual void Log(LogEventInfo logEvent)
        {
            // An event passes if this logger's flag or the event's own scope enables its level.
            // The level methods make the same check before building the event, but Log can also be
            // called directly.
            var isLevelEnabled = IsEnabled(logEvent.LogLevel);
            var isEventScopeEnabled = logEvent.LoggerScope.IsEnabled(logEvent.LogLevel);
            if (!(isLevelEnabled || isEventScopeEnabled))
            {
                return;
            }

            var allProvidedLoggers = new List<IProvidedLogger>();
            if (isLevelEnabled)
            {
                var providedLoggers = GetTargetsFor(logEvent.LogLevel);
                allProvidedLoggers.AddRange(providedLoggers);
            }

            if (isEventScopeEnabled)
            {
                var scopeProvidedLoggers = logEvent.LoggerScope.GetTargetsFor(logEvent.LogLevel);
                allProvidedLoggers.AddRange(scopeProvidedLoggers);
            }

            // Distinct keeps a logger that both this logger and the scope supply from getting the
            // event twice.
            var loggers = allProvidedLoggers.Distinct().ToList();
            if (!loggers.Any())
            {
                return;
            }

            // One failing logger does not stop writes to the rest; all failures surface together
            // afterwards.
            DoActionOnProvidedLoggers(loggers, providedLogger => { providedLogger.Write(logEvent); });
        }

        public void Flush()
        {
            if (ProvidedLoggers == null || !ProvidedLoggers.Any())
            {
                return;
            }

            var innerExceptions = new List<Exception>();
            // Each Flush failure is caught inside the action, so DoActionOnProvidedLoggers never
            // sees it, and this method throws its own AggregateException. The list is not
            // de-duplicated, so a logger registered under several levels is flushed once per
            // level.
            DoActionOnProvidedLoggers(ProvidedLoggers.SelectMany(pair => pair.Value).ToList(), providedLogger => 
            {
                try
                {
                    providedLogger.Flush();
                }
                catch (Exception ex)
                {
                    innerExceptions.Add(ex);
                }
            });

            if (innerExceptions.Any())
            {
                throw new AggregateException("Exception occured during AggregateLogger.Flush", innerExceptions);
            }
        }

        /// <summary>
        /// Overloads without a scope pass NullScope.Instance because LogEventInfo rejects a null
        /// scope.
        /// </summary>
        public void Trace(string message, params object[] args)
        {
            Trace(message, NullScope.Instance, args);
        }

        public void Trace(string message, ILoggerScope scope, params object[] args)
        {
            // The event is built only when this logger or the scope enables Trace, so a disabled
            // call allocates no LogEventInfo.
            if (!IsTraceEnabled && !scope.IsEnabled(LogLevel.Trace))
            {
                return;
            }
            var logEventInfo = LogEventInfo.Create(this, LogLevel.Trace, message, scope, args);
            Log(logEventInfo);
        }

        public void Debug(string message, params object[] args)
        {
            Debug(message, NullScope.Instance, args);
        }

        public void Debug(string message, ILoggerScope scope, params object[] args)
        {
            // Debug uses the same gate as Trace, and Info through Fatal repeat it for their own
            // levels.
            if (!IsDebugEnabled && !scope.IsEnabled(LogLevel.Debug))
            {
                return;
            }
            var logEventInfo = LogEventInfo.Create(this, LogLevel.Debug, message, scope, args);
            Log(logEventInfo);
        }

        public void Info(string message, params object[] args)
        {
            Info(message, NullScope.Instance, args);
        }

        public void Info(string message, ILoggerScope scope, params object[] args)
        {
            if (!IsInfoEnabled && !scope.IsEnabled(LogLevel.Info))
            {
                return;
            }
            var logEventInfo = LogEventInfo.Create(this, LogLevel.Info, message, scope, args);
            Log(logEventInfo);
        }

        public void Warn(string message, params object[] args)
        {
            Warn(message, NullScope.Instance, args);
        }

        public void Warn(string message, ILoggerScope scope, params object[] args)
        {
            if (!IsWarnEnabled && !scope.IsEnabled(LogLevel.Warn))
            {
                return;
            }
            var logEventInfo = LogEventInfo.Create(this, LogLevel.Warn, message, scope, args);
            Log(logEventInfo);
        }

        public void Error(string message, params object[] args)
        {
            Error(message, NullScope.Instance, args);
        }

        public void Error(string message, ILoggerScope scope, params object[] args)
        {
            if (!IsErrorEnabled && !scope.IsEnabled(LogLevel.Error))
            {
                return;
            }
            var logEventInfo = LogEventInfo.Create(this, LogLevel.Error, message, scope, args);
            Log(logEventInfo);
        }

        public void Fatal(string message, params object[] args)
        {
            Fatal(message, NullScope.Instance, args);
        }

        public void Fatal(string message, ILoggerScope scope, params object[] args)
        {
            if (!IsFatalEnabled && !scope.IsEnabled(LogLevel.Fatal))
            {
                return;
            }
            var logEventInfo = LogEventInfo.Create(this, LogLevel.Fatal, message, scope, args);
            Log(logEventInfo);
        }

        public ILoggerScope BeginScope(ILoggerScope parentScope = null)
        {
            return new LoggerScope(this, parentScope);
        }

        /// <summary>
        /// When fromScope is true, only loggers whose IncludeScope is set are returned. Otherwise
        /// the level's full list is returned.
        /// </summary>
        public IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level, bool fromScope = false)
        {
            if (fromScope) // include only if logger want to
            {
                return ProvidedLoggers[level].Where(logger => logger.IncludeScope);
            }
            return ProvidedLoggers[level];
        }

        /// <summary>
        /// Joins the category text with the extra name. For a category whose text is App, the extra
        /// name Db gives App.Db and [2] gives App[2]. A null or empty extra name leaves the
        /// category text alone.
        /// </summary>
        private static string CreateName(ILoggerCategory category, string additionalName)
        {
            var name = category.ToString();
            if (!string.IsNullOrEmpty(additionalName))
            {
                if (additionalName.StartsWith("["))
                {
                    name = name + additionalName;
                }
                else
                {
                    name = name + "." + additionalName;
                }
            }
            return name;
        }

        /// <summary>
        /// Null arguments throw at once, and an empty list does nothing. Otherwise the action runs
        /// on every logger even after failures, and one AggregateException holding all of them is
        /// thrown at the end.
        /// </summary>
        private void DoActionOnProvidedLoggers(IList<IProvidedLogger> loggers, Action<IProvidedLogger> action)
        {
            if (loggers == null)
            {
                throw new ArgumentNullException(nameof(loggers));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (!loggers.Any())
            {
                return;
            }

            var innerExceptions = new List<Exception>();
            foreach (var providedLogger in loggers)
            {
                try
                {
                    action.Invoke(providedLogger);
                }
                catch (Exception ex)
                {
                    innerExceptions.Add(ex);
                }
            }

            if (innerExceptions.Any())
            {
                var message = "An error occurred while writing to logger(s).";
                throw new AggregateException(message, innerExceptions);
            }
        }

        /// <summary>
        /// Returned by Create when there is no configuration. It has null provided loggers and an
        /// all-disabled helper, IsEnabled always returns false, and Log drops every event, so even
        /// a scope that enables a level writes nothing through it.
        /// </summary>
        private class EmptyLogger : AggregateLogger
        {
            private EmptyLogger(LoggerHelper loggerHelper)
                : base(LoggerCategories.All, "Empty", null, loggerHelper)
            {
            }

            public static EmptyLogger Create()
            {
                return new EmptyLogger(LoggerHelper.AllDisabled);
            }

            public override bool IsEnabled(LogLevel level)
            {
                return false;
            }

            public override void Log(LogEventInfo logEvent)
            {
            }
        }
    }
}
