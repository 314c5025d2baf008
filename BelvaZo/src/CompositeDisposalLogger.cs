/*
 * Wraps another logger and forwards every property and call to it unchanged, adding only an action
 * that runs on Dispose. Dispose never calls the inner logger's Dispose, so the supplied action
 * alone decides what disposing the wrapper does, and nothing here stops calls from being forwarded
 * after it.
 */
using System;
using System.Collections.Generic;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo
{
    internal class CompositeDisposalLogger : ILogger
    {
        public CompositeDisposalLogger(ILogger innerLogger, Action disposalAction)
        {
            // The inner logger is required. A null disposal action is allowed and makes Dispose do
            // nothing.
            InnerLogger = innerLogger ?? throw new ArgumentNullException(nameof(innerLogger));
            DisposalAction = disposalAction;
        }

        public string Name => InnerLogger.Name;

        public ILoggerCategory Category => InnerLogger.Category;

        public string AdditionalName => InnerLogger.AdditionalName;

        public bool IsTraceEnabled => InnerLogger.IsTraceEnabled;

        public bool IsDebugEnabled => InnerLogger.IsDebugEnabled;

        public bool IsInfoEnabled => InnerLogger.IsInfoEnabled;

        public bool IsWarnEnabled => InnerLogger.IsWarnEnabled;

        public bool IsErrorEnabled => InnerLogger.IsErrorEnabled;

        public bool IsFatalEnabled => InnerLogger.IsFatalEnabled;

        private ILogger InnerLogger { get; }

        /// <summary>
        /// Settable so that Dispose can clear it after running it.
        /// </summary>
        private Action DisposalAction { get; set; }

        public void Dispose()
        {
            DisposalAction?.Invoke();
            // Cleared after the call, so a second Dispose does nothing. If the action throws, it
            // stays set and a later Dispose runs it again.
            DisposalAction = null;
        }

        public bool IsEnabled(LogLevel level)
        {
            return InnerLogger.IsEnabled(level);
        }

        public void Log(LogEventInfo logEvent)
        {
            InnerLogger.Log(logEvent);
        }

        /// <summary>
        /// The two overloads forward separately, so for the overload without a scope the inner
        /// logger supplies its own default scope. The same holds for Debug through Fatal.
        /// </summary>
        public void Trace(string message, params object[] args)
        {
            InnerLogger.Trace(message, args);
        }

        public void Trace(string message, ILoggerScope scope, params object[] args)
        {
            InnerLogger.Trace(message, scope, args);
        }

        public void Debug(string message, params object[] args)
        {
            InnerLogger.Debug(message, args);
        }

        public void Debug(string message, ILoggerScope scope, params object[] args)
        {
            InnerLogger.Debug(message, scope, args);
        }

        public void Info(string message, params object[] args)
        {
            InnerLogger.Info(message, args);
        }

        public void Info(string message, ILoggerScope scope, params object[] args)
        {
            InnerLogger.Info(message, scope, args);
        }

        public void Warn(string message, params object[] args)
        {
            InnerLogger.Warn(message, args);
        }

        public void Warn(string message, ILoggerScope scope, params object[] args)
        {
            InnerLogger.Warn(message, scope, args);
        }

        public void Error(string message, params object[] args)
        {
            InnerLogger.Error(message, args);
        }

        public void Error(string message, ILoggerScope scope, params object[] args)
        {
            InnerLogger.Error(message, scope, args);
        }

        public void Fatal(string message, params object[] args)
        {
            InnerLogger.Fatal(message, args);
        }

        public void Fatal(string message, ILoggerScope scope, params object[] args)
        {
            InnerLogger.Fatal(message, scope, args);
        }

        public void Flush()
        {
            InnerLogger.Flush();
        }

        /// <summary>
        /// The scope is begun on the inner logger, not on this wrapper.
        /// </summary>
        public ILoggerScope BeginScope(ILoggerScope parentScope = null)
        {
            return InnerLogger.BeginScope(parentScope);
        }

        public IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level, bool fromScope)
        {
            return InnerLogger.GetTargetsFor(level, fromScope);
        }
    }
}
