/*
 * Owns one logger factory and forwards configuration changes and logger requests to it. SetLogging
 * raises ConfigurationChanged only after the factory returns, passing the configuration it was
 * given and the categories the factory reports as changed. If the factory throws, no handler runs.
 * Dispose drops all handlers before disposing the factory.
 */
using BelvaZo.LoggerCategoryUtil;
using System;
using System.Collections.Generic;

namespace BelvaZo
{
    public class LoggerInstance : IDisposable
    {
        private LoggerInstance()
        {
            LoggerFactory = BelvaZo.LoggerFactory.Create();
        }

        public event ConfigurationChanged ConfigurationChanged;

        private ILoggerFactory LoggerFactory { get; }

        public static LoggerInstance Create() => new LoggerInstance();

        public void SetLogging(ILoggerConfiguration configuration, bool overwriteExisting = false)
        {
            IEnumerable<ILoggerCategory> changedCategories = LoggerFactory.SetConfiguration(configuration, overwriteExisting);
            ConfigurationChanged?.Invoke(configuration, changedCategories);
        }

        public ILogger GetLogger(ILoggerCategory category) => GetLogger(category, string.Empty);

        public ILogger GetLogger(ILoggerCategory category, string additionalName) => LoggerFactory.GetLogger(category, additionalName);

        public void Dispose()
        {
            ConfigurationChanged = null;
            LoggerFactory.Dispose();
        }
    }
}
