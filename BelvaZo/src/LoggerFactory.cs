using BelvaZo.LoggerCategoryUtil;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvaZo
{
    /// <summary>
    /// Caches one logger per category and additional name. When the configuration changes, the
    /// cached loggers are reloaded.
    /// </summary>
    internal class LoggerFactory : ILoggerFactory, IDisposable
    {
        private readonly object syncLock;

        private LoggerFactory(LoggerConfiguration configuration) : this()
        {
            Configuration = configuration;
        }

        private LoggerFactory()
        {
            syncLock = new object();
            // Weak references let unused loggers be collected. An entry whose target is gone is
            // replaced on the next GetLogger call.
            LoggerCache = new Dictionary<LoggerCacheKey, WeakReference<WrappedLogger>>();
        }

        public ILoggerConfiguration Configuration { get; set; }

        private Dictionary<LoggerCacheKey, WeakReference<WrappedLogger>> LoggerCache { get; }

        public static ILoggerFactory Create() => new LoggerFactory();

        /// <summary>
        /// Disposing a logger raises OnDispose, which calls Remove. Remove re-enters syncLock on
        /// the same thread and edits LoggerCache, so the loop iterates a copy. A logger that fails
        /// to dispose does not keep the others from it; the failures are rethrown at the end.
        /// </summary>
        public void Dispose()
        {
            List<Exception> innerExceptions;
            lock (syncLock)
            {
                innerExceptions = DisposeEach(LoggerCache.Values.ToArray()
                                                         .Select(weakReference => weakReference.TryGetTarget(out WrappedLogger logger) ? logger : null)
                                                         .Where(logger => logger != null));

                LoggerCache.Clear();
            }

            if (innerExceptions.Any()) throw new AggregateException("Exception occured during LoggerFactory.Dispose", innerExceptions);
        }

        /// <summary>
        /// The configuration is replaced when overwriting or when none exists yet. Otherwise the
        /// new one is merged into the current one and only the affected loggers are reloaded. The
        /// affected categories are returned.
        /// </summary>
        public IEnumerable<ILoggerCategory> SetConfiguration(ILoggerConfiguration configuration, bool overwriteAllExisting)
        {
            HashSet<ILoggerCategory> affectedCategories;
            List<IDisposable> disposables; //To lessen lock times, see https://docs.microsoft.com/en-us/visualstudio/code-quality/ca2002-do-not-lock-on-objects-with-weak-identity?view=vs-2019
            lock (syncLock)
            {
                if (overwriteAllExisting || Configuration == null)
                {
                    Configuration = configuration;
                    // When the configuration is replaced, every category it contains counts as
                    // affected.
                    affectedCategories = new HashSet<ILoggerCategory>(configuration.ContainedCategories);
                    disposables = ReloadExistingLoggers();
                }
                else
                {
                    // The merge changes the current configuration object in place. The
                    // configuration passed in is only read.
                    affectedCategories = Configuration.AggregateWith(configuration);
                    disposables = ReloadLoggers(affectedCategories);
                }
            }

            // The old logger state is disposed outside syncLock, so provider cleanup does not
            // block GetLogger. Each is disposed even if an earlier one throws.
            var innerExceptions = DisposeEach(disposables);
            if (innerExceptions.Any()) throw new AggregateException("Exception occured during LoggerFactory.SetConfiguration", innerExceptions);

            return affectedCategories;
        }

        //Hides the WrappedLogger from the published API
        public ILogger GetLogger(ILoggerCategory category) => GetLogger(category, string.Empty);

        public ILogger GetLogger(ILoggerCategory category, string additionalName) => GetLoggerInner(category, additionalName);

        /// <summary>
        /// Must return the shared adapter, never the cached WrappedLogger itself.
        /// </summary>
        private CompositeDisposalLogger GetLoggerInner(ILoggerCategory category, string additionalName)
        {
            WrappedLogger logger;
            bool preShared = false;
            lock (syncLock)
            {
                LoggerCacheKey cacheKey = LoggerCacheKey.Create(category, additionalName);
                // A hit needs both a cache entry and a live target. A collected target falls
                // through to creating a new logger.
                if (LoggerCache.TryGetValue(cacheKey, out WeakReference<WrappedLogger> referencedLogger) && referencedLogger.TryGetTarget(out WrappedLogger existingLogger))
                {
                    existingLogger.PreShare(); //Ensures that no call to Remove() removes the cached value. Will be rolled back by call PostShare outside the lock.
                    preShared = true;
                    logger = existingLogger;
                }
                else
                {
                    //The returned newly created logger is not pre-shared, so no call to PostShare() will occur.
                    logger = CreateNewLogger(cacheKey);
                }
            }

            //Share doesn't change (except for reference count and in a special case of previously disabled logger also disablement)
            //for enabled loggers until created adapters are being disposed, so we don't lose any config information.
            CompositeDisposalLogger newInstance = logger.Share();

            //Finish the synchronization for a race condition where the logger is fully released before the new reference is shared.
            //In that case, may leak the inner loggers and adapters and possibly even open handles or streams.
            if (preShared) logger.PostShare();

            return newInstance;
        }

        /// <summary>
        /// Called from a logger's OnDispose. The entry is removed only if its target is gone or it
        /// is the same weak reference the disposed logger registered.
        /// </summary>
        private void Remove(LoggerCacheKey cacheKey, WeakReference<WrappedLogger> toBeRemoved)
        {
            lock (syncLock)
            {
                if (!LoggerCache.TryGetValue(cacheKey, out WeakReference<WrappedLogger> existingLogger)) return;
                if (existingLogger.TryGetTarget(out WrappedLogger _) && !ReferenceEquals(existingLogger, toBeRemoved)) return; //Already updated pointer and an uninitialized (will be shared after the lock exits) logger exists

                LoggerCache.Remove(cacheKey); //We are removing the old logger and should create a new one next Get call
            }
        }

        /// <summary>
        /// Must be called under syncLock. The logger is built from the configuration current at
        /// this moment.
        /// </summary>
        private WrappedLogger CreateNewLogger(LoggerCacheKey cacheKey)
        {
            WrappedLogger newLogger = WrappedLogger.Create(cacheKey, Configuration);
            WeakReference<WrappedLogger> newWeakReference = new WeakReference<WrappedLogger>(newLogger);
            LoggerCache[cacheKey] = newWeakReference;
            // The handler captures this exact weak reference. A logger disposed later then cannot
            // remove a newer entry stored under the same key.
            newLogger.OnDispose += () => Remove(cacheKey, newWeakReference);

            return newLogger;
        }

        /// <summary>
        /// Disposes every item, also after one throws, and returns what they threw.
        /// </summary>
        internal static List<Exception> DisposeEach(IEnumerable<IDisposable> disposables)
        {
            var innerExceptions = new List<Exception>();
            foreach (IDisposable disposable in disposables)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception ex)
                {
                    innerExceptions.Add(ex);
                }
            }

            return innerExceptions;
        }

        private List<IDisposable> ReloadExistingLoggers()
        {
            List<IDisposable> toDispose = new List<IDisposable>();
            foreach (var kvp in LoggerCache.ToArray()) //Can change while we are iterating.
            {
                if (kvp.Value.TryGetTarget(out WrappedLogger logger))
                {
                    IDisposable disposable = logger.Update(kvp.Key, Configuration);
                    toDispose.Add(disposable);
                }
            }

            return toDispose;
        }

        private List<IDisposable> ReloadLoggers(HashSet<ILoggerCategory> affectedCategories)
        {
            if (affectedCategories == null) throw new ArgumentNullException(nameof(affectedCategories));
            List<IDisposable> toDispose = new List<IDisposable>();
            foreach (KeyValuePair<LoggerCacheKey, WeakReference<WrappedLogger>> kvp in LoggerCache)
            {
                // A logger is reloaded if any affected category contains its category. A change to
                // a parent category therefore reloads its child loggers.
                if (!affectedCategories.Any(c => c.Contains(kvp.Key.Category))) continue;
                if (kvp.Value.TryGetTarget(out WrappedLogger logger))
                {
                    IDisposable disposable = logger.Update(kvp.Key, Configuration);
                    toDispose.Add(disposable);
                }
            }

            return toDispose;
        }
    }
}
