/*
 * Wraps an AggregateLogger and forwards logging, level checks and scope calls to it. A reference
 * counter, given Dispose as its callback, tracks sharing: Share calls TryShare and returns a
 * CompositeDisposalLogger whose release action gives back one reference, while PreShare and
 * PostShare change the count directly. Update swaps in a new inner logger built from fresh
 * configuration and returns the old one. Disposal, explicit or from the finalizer, raises
 * OnDispose, disposes the current inner logger and then marks the wrapper disposed.
 */
using System;
using System.Collections.Generic;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo
{
    internal class WrappedLogger: ILogger
    {
        private WrappedLogger(AggregateLogger innerLogger)
        {
            this.InnerLogger = innerLogger;
            this.ReferenceCounter = new ReferenceCounter(this.Dispose);
        }

        ~WrappedLogger()
        {
            // Exceptions are swallowed because one escaping a finalizer ends the process.
            try
            {
                this.InnerDispose();
            }
            catch {}
        }

        internal AggregateLogger InnerLogger { get; private set; }
        private ReferenceCounter ReferenceCounter { get; }

        private bool Disposed { get; set; }

        public static WrappedLogger Create(LoggerCacheKey cacheKey, ILoggerConfiguration configuration)
        {
            var innerLogger = AggregateLogger.Create(cacheKey, configuration);
            return new WrappedLogger(innerLogger);
        }

        public CompositeDisposalLogger Share()
        {
            // The result of TryShare is ignored; the wrapper is returned whether or not sharing
            // succeeded.
            this.ReferenceCounter.TryShare();
            return new CompositeDisposalLogger(this, () => this.ReferenceCounter.Release());
        }

        internal void PreShare()
        {
            // Adjusts the counter's field by reference with an atomic increment, bypassing
            // TryShare.
            System.Threading.Interlocked.Increment(ref this.ReferenceCounter.Count);
        }

        internal void PostShare()
        {
            // A plain atomic decrement; it does not go through Release, so reaching zero here does
            // not call the dispose callback.
            System.Threading.Interlocked.Decrement(ref this.ReferenceCounter.Count);
        }

        /// <summary>
        /// These members read InnerLogger at call time, so after Update they reach the new inner
        /// logger.
        /// </summary>
        public bool IsEnabled(LogLevel level) => this.InnerLogger.IsEnabled(level);

        public void Log(LogEventInfo logEvent) => this.InnerLogger.Log(logEvent);
        public void Flush() => this.InnerLogger.Flush();

        public void Trace(string message, params object[] args)
            => this.InnerLogger.Trace(message, args);

        public void Trace(string message, ILoggerScope scope, params object[] args)
            => this.InnerLogger.Trace(message, scope, args);

        public void Debug(string message, params object[] args)
            => this.InnerLogger.Debug(message, args);

        public void Debug(string message, ILoggerScope scope, params object[] args)
            => this.InnerLogger.Debug(message, scope, args);

        public void Info(string message, params object[] args)
            => this.InnerLogger.Info(message, args);

        public void Info(string message, ILoggerScope scope, params object[] args)
            => this.InnerLogger.Info(message, scope, args);

        public void Warn(string message, params object[] args)
            => this.InnerLogger.Warn(message, args);

        public void Warn(string message, ILoggerScope scope, params object[] args)
            => this.InnerLogger.Warn(message, scope, args);

        public void Error(string message, params object[] args)
            => this.InnerLogger.Error(message, args);

        public void Error(string message, ILoggerScope scope, params object[] args)
            => this.InnerLogger.Error(message, scope, args);

        public void Fatal(string message, params object[] args)
            => this.InnerLogger.Fatal(message, args);

        public void Fatal(string message, ILoggerScope scope, params object[] args)
            => this.InnerLogger.Fatal(message, scope, args);

        public string Name { get { return InnerLogger.Name; } }

        public ILoggerCategory Category
        {
            get { return InnerLogger.Category; }
        }

        public string AdditionalName
        {
            get { return InnerLogger.AdditionalName; }
        }

        public bool IsTraceEnabled
        {
            get { return InnerLogger.IsTraceEnabled; }
        }

        public bool IsDebugEnabled
        {
            get { return InnerLogger.IsDebugEnabled; }
        }

        public bool IsInfoEnabled
        {
            get { return InnerLogger.IsInfoEnabled; }
        }

        public bool IsWarnEnabled
        {
            get { return InnerLogger.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
            get { return InnerLogger.IsErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
            get { return InnerLogger.IsFatalEnabled; }
        }

        public event Action OnDispose;

        public ILoggerScope BeginScope(ILoggerScope parentScope = null) => this.InnerLogger.BeginScope(parentScope);

        public IEnumerable<IProvidedLogger> GetTargetsFor(LogLevel level, bool fromScope = false)
            => this.InnerLogger.GetTargetsFor(level, fromScope);

        /// <summary>
        /// Disposes at once, whatever the reference count.
        /// </summary>
        public void Dispose()
        {
            this.InnerDispose();
        }

        internal IDisposable Update(LoggerCacheKey cacheKey, ILoggerConfiguration configuration)
        {
            var currentInner = this.InnerLogger;
            // No lock is taken: calls already running may still use the old logger, so the caller
            // chooses when to dispose the returned one.
            this.InnerLogger = AggregateLogger.Create(cacheKey, configuration);
            return currentInner;
        }

        private void InnerDispose()
        {
            if (this.Disposed)
                return;

            this.OnDispose?.Invoke();
            this.InnerLogger.Dispose();
            // The flag is set last, so if the inner Dispose throws, a later Dispose or the
            // finalizer raises OnDispose and tries the disposal again.
            this.Disposed = true;
        }
    }
}
