/*
 * Keeps at most one logger per factory and hands it to callers. Under a lock, GetOrCreate returns
 * the current logger when its TryShare succeeds; otherwise it drops it, builds a fresh one through
 * the creation delegate with the stored formatter, and returns what Init gives back.
 */
using System;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo.ProvidedLoggerUtil
{
    public class LoggerProviderFactory<T>
    {
        public LoggerProviderFactory(CreateLoggerFunc<T> createNewFunc, IFormatter<T> formatter)
        {
            this.CreateNewFunc = createNewFunc ?? throw new ArgumentNullException(nameof(createNewFunc));
            this.Formatter = formatter ?? throw new ArgumentNullException(nameof(formatter));
        }

        private readonly object loggerLock = new object();
        private IProvidedLogger Logger { get; set; }
        private CreateLoggerFunc<T> CreateNewFunc { get; }
        private IFormatter<T> Formatter { get; }

        public IProvidedLogger GetOrCreate(bool includeScope)
        {
            // The lock makes check, drop and create one step, so concurrent callers cannot build
            // two loggers.
            lock (loggerLock)
            {
                if (this.Logger != null)
                {
                    if (this.Logger.TryShare()) return this.Logger;
                    this.Logger = null;
                }

                if (Logger == null)
                {
                    // includeScope only matters here; a caller given the shared logger gets the
                    // value it was created with.
                    this.Logger = CreateNewFunc(Formatter, includeScope);
                    return this.Logger.Init();
                }
                
                //Required to share
                if (!this.Logger.TryShare()) throw new InvalidOperationException("Should not occur");

                return this.Logger;
            }
        }
    }
}
