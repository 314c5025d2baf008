using System;
using System.Collections.Generic;
using BelvaZo.LoggerCategoryUtil;

namespace BelvaZo
{
    /// <summary>
    /// Hands out loggers built from the current configuration.
    /// </summary>
    internal interface ILoggerFactory : IDisposable
    {
        IEnumerable<ILoggerCategory> SetConfiguration(ILoggerConfiguration configuration, bool overwriteAllExisting);

        ILogger GetLogger(ILoggerCategory category);

        ILogger GetLogger(ILoggerCategory category, string additionalName);
    }
}
