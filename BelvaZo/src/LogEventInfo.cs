/*
 * Holds one log event as read-only values, stamped with the local time at creation and built
 * through Create.
 */
using System;

namespace BelvaZo
{
    public class LogEventInfo
    {
        private LogEventInfo(ILogger logger, DateTimeOffset timestamp, LogLevel logLevel, string message, ILoggerScope loggerScope, params object[] args)
        {
            Logger = logger;
            LogLevel = logLevel;
            // A scope is required: AggregateLogger.Log calls LoggerScope.IsEnabled without a null
            // check, and callers that have no scope pass NullScope.Instance.
            LoggerScope = loggerScope ?? throw new ArgumentNullException(nameof(loggerScope));
            Args = args;
            Message = message;
            Timestamp = timestamp;
        }

        public DateTimeOffset Timestamp { get; }

        public ILogger Logger { get; }

        public LogLevel LogLevel { get; }

        public ILoggerScope LoggerScope { get; }

        public object[] Args { get; }

        public string Message { get; }

        public static LogEventInfo Create(ILogger logger, LogLevel logLevel, string message, ILoggerScope loggerScope, params object[] args)
        {
            return new LogEventInfo(logger, DateTimeOffset.Now, logLevel, message, loggerScope, args);
        }
    }
}
