/*
 * Turns a configuration rule's minimum level into one precomputed flag per severity, so IsEnabled
 * answers by comparing against the shared LogLevel instances instead of rereading the rule. A rule
 * at Off, or at any level whose Level is 0, switches the whole helper off. Otherwise a severity is
 * enabled when it is at or above the rule's level. A master flag passed to the second Create
 * overrides the per-level flags, but only inside IsEnabled.
 */
namespace BelvaZo
{
    internal class LoggerHelper
    {
        /// <summary>
        /// Master switch read only by IsEnabled; the Is*Enabled properties report their own flags
        /// regardless of it.
        /// </summary>
        private readonly bool isLoggerEnabled;

        private LoggerHelper(bool isLoggerEnabled,
                             bool isTraceEnabled, bool isDebugEnabled, bool isInfoEnabled,
                             bool isWarnEnabled, bool isErrorEnabled, bool isFatalEnabled)
        {
            this.isLoggerEnabled = isLoggerEnabled;

            IsTraceEnabled = isTraceEnabled;
            IsDebugEnabled = isDebugEnabled;
            IsInfoEnabled = isInfoEnabled;
            IsWarnEnabled = isWarnEnabled;
            IsErrorEnabled = isErrorEnabled;
            IsFatalEnabled = isFatalEnabled;
        }

        /// <summary>
        /// Builds a new instance on every read, with the master switch and all six flags off.
        /// </summary>
        public static LoggerHelper AllDisabled => new LoggerHelper(false, false, false, false, false, false, false);
        public bool IsTraceEnabled { get; }
        public bool IsDebugEnabled { get; }
        public bool IsInfoEnabled { get; }
        public bool IsWarnEnabled { get; }
        public bool IsErrorEnabled { get; }
        public bool IsFatalEnabled { get; }

        public static LoggerHelper Create(LoggerConfigRule rule)
        {
            LogLevel level = rule.LogLevel;
            bool isLoggerEnabled = true;

            bool isTraceEnabled = false,
                 isDebugEnabled = false,
                 isInfoEnabled = false,
                 isWarnEnabled = false,
                 isErrorEnabled = false,
                 isFatalEnabled = false;

            // Off matches any instance whose Level is 0, since LogLevel equality compares Level
            // only. A null rule level is not Off and reaches the >= checks below, which throw
            // ArgumentNullException.
            if (LogLevel.Off == level)
            {
                isLoggerEnabled = false;
            }
            else
            {
                // Each flag is true when that severity is at least the rule's level. For a Warn
                // rule (4), Trace 1, Debug 2 and Info 3 come out false, while Warn 4, Error 5 and
                // Fatal 6 come out true.
                isTraceEnabled = LogLevel.Trace >= level;
                isDebugEnabled = LogLevel.Debug >= level;
                isInfoEnabled = LogLevel.Info >= level;
                isWarnEnabled = LogLevel.Warn >= level;
                isErrorEnabled = LogLevel.Error >= level;
                isFatalEnabled = LogLevel.Fatal >= level;
            }

            return new LoggerHelper(isLoggerEnabled,
                                    isTraceEnabled,
                                    isDebugEnabled,
                                    isInfoEnabled,
                                    isWarnEnabled,
                                    isErrorEnabled,
                                    isFatalEnabled);
        }

        /// <summary>
        /// Takes the flags as given without checking them against each other, so passing
        /// isLoggerEnabled as false still leaves the properties reporting whatever flags were
        /// passed.
        /// </summary>
        public static LoggerHelper Create(bool isLoggerEnabled,
                                          bool isTraceEnabled,
                                          bool isDebugEnabled,
                                          bool isInfoEnabled,
                                          bool isWarnEnabled,
                                          bool isErrorEnabled,
                                          bool isFatalEnabled) => new LoggerHelper(isLoggerEnabled,
                                                                                   isTraceEnabled,
                                                                                   isDebugEnabled,
                                                                                   isInfoEnabled,
                                                                                   isWarnEnabled,
                                                                                   isErrorEnabled,
                                                                                   isFatalEnabled);

        public bool IsEnabled(LogLevel level)
        {
            // A disabled helper refuses every level before any per-level flag is looked at.
            if (!isLoggerEnabled) return false;
            if (level == LogLevel.Trace) return IsTraceEnabled;
            if (level == LogLevel.Debug) return IsDebugEnabled;
            if (level == LogLevel.Info) return IsInfoEnabled;
            if (level == LogLevel.Warn) return IsWarnEnabled;
            if (level == LogLevel.Error) return IsErrorEnabled;
            if (level == LogLevel.Fatal) return IsFatalEnabled;

            // Off, null and any level whose Level matches none of the six severities end here as
            // not enabled.
            return false;
        }
    }
}
