/*
 * Declares the logger that callers write through: it is bound to one category plus an optional
 * additional name, reports whether each level is enabled, and has one method per level, each with
 * an overload that takes a scope. A scope begun on one logger can be passed to another logger's
 * level methods, so that the message also reaches outputs chosen through the scope. GetTargetsFor
 * lists the outputs a level writes to. Loggers are disposable, and the tests flush one before
 * reading what it wrote.
 */
using System;
using System.Collections.Generic;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo
{
    /// <summary>
    /// A logger for one category and additional name: level checks, the level methods with and
    /// without a scope, and the outputs each level writes to.
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// With an additional name this joins it to the category's dotted path:
        /// Tools.Database.Cassandra with Cleaner gives Tools.Database.Cassandra.Cleaner.
        /// </summary>
        string Name { get; }

        ILoggerCategory Category { get; }

        string AdditionalName { get; }

        bool IsTraceEnabled { get; }

        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        bool IsEnabled(LogLevel level);

        void Log(LogEventInfo logEvent);

        void Flush();

        void Trace(string message, params object[] args);

        void Trace(string message, ILoggerScope scope, params object[] args);

        void Debug(string message, params object[] args);

        void Debug(string message, ILoggerScope scope, params object[] args);

        void Info(string message, params object[] args);

        void Info(string message, ILoggerScope scope, params object[] args);

        void Warn(string message, params object[] args);

        void Warn(string message, ILoggerScope scope, params object[] args);

        void Error(string message, params object[] args);

        void Error(string message, ILoggerScope scope, params object[] args);

        void Fatal(string message, params object[] args);

        void Fatal(string message, ILoggerScope scope, params object[] args);

        ILoggerScope BeginScope(ILoggerScope parentScope = null);

        IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level, bool fromScope);
    }
}
