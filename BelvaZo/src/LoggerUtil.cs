using BelvaZo.LoggerCategoryUtil;
using System;

namespace BelvaZo
{
    /// <summary>
    /// A static facade over a single LoggerInstance. The instance is created when the class is
    /// first used and shared by every caller.
    /// </summary>
    public static class LoggerUtil
    {
        static LoggerUtil()
        {
            Instance = LoggerInstance.Create();
        }

        private static LoggerInstance Instance { get; }

        /// <summary>
        /// Sets the logger configuration. Should only be called when initializing the application.
        /// </summary>
        /// <param name="configuration">Configuration to set.</param>
        /// <param name="overwriteExisting">If all loggers should be overwritten, even if they were already created.</param>
        public static void SetLogging(ILoggerConfiguration configuration, bool overwriteExisting = false)
        {
            // Unless overwriteExisting is true, the configuration is merged into the current one
            // rather than replacing it.
            Instance.SetLogging(configuration, overwriteExisting);
        }

        /// <summary>
        /// Registers a configuration changed handler to be triggered on every configuration change.
        /// </summary>
        /// <param name="handler">The handler to register.</param>
        public static void AddConfigurationChangedHandler(ConfigurationChanged handler)
        {
            // A null handler throws before anything is subscribed.
            Instance.ConfigurationChanged += handler ?? throw new ArgumentNullException(nameof(handler));
        }

        /// <summary>
        /// Retrieves a logger instance for a specified category.
        /// </summary>
        /// <param name="category">The logger category.</param>
        /// <returns>An ILogger instance.</returns>
        public static ILogger GetLogger(ILoggerCategory category)
        {
            return GetLogger(category, string.Empty);
        }

        /// <summary>
        /// Retrieves a logger instance for a specified category.
        /// </summary>
        /// <param name="category">The logger category.</param>
        /// <param name="additionalName">Used to disambiguate multiple loggers registered under the same category.</param>
        /// <returns>An ILogger instance.</returns>
        public static ILogger GetLogger(ILoggerCategory category, string additionalName)
        {
            return Instance.GetLogger(category, additionalName);
        }
    }
}
