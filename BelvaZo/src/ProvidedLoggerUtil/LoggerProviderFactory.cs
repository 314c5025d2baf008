using System;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo.ProvidedLoggerUtil
{
    public class LoggerProviderFactory
    {
        private readonly object loggerLock = new object();

        public LoggerProviderFactory(Func<bool, IProvidedLogger> createNewFunc)
        {
            // Null is rejected here.
            CreateNewFunc = createNewFunc ?? throw new ArgumentNullException(nameof(createNewFunc));
        }

        private IProvidedLogger Logger { get; set; }
        private Func<bool, IProvidedLogger> CreateNewFunc { get; }

        public IProvidedLogger GetOrCreate(bool includeScope)
        {
            // Fast path skips the lock; the first caller gets Init, later callers Share.
            if (Logger != null)
            {
                Logger.TryShare();
                return Logger;
            }

            lock (loggerLock)
            {
                // Re-checked under the lock: a caller that saw null outside may find another
                // caller already created it, and must then only register a share. The logger is
                // published only after Init, so the fast path never shares it before.
                if (Logger == null)
                {
                    var logger = CreateNewFunc(includeScope);
                    logger.Init();
                    Logger = logger;
                    return Logger;
                }

                Logger.TryShare();
                return Logger;
            }
        }
    }
}
