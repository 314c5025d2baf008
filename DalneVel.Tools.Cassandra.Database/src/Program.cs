/*
 * Console entry point with two verbs. generate writes default settings.yaml and db.yaml. clean
 * sets up console and file logging, loads the settings and database configuration, and runs the
 * large-partition and/or small-partition cleaning through CleaningManager. Any exception reaching
 * Main is printed, and the program then waits for a key.
 */
using System;
using CommandLine;
using DalneVel.Tools.Cassandra.Database.Configuration;
using DalneVel.Tools.Cassandra.Database.IO;
using BelvaZo;
using BelvaZo.ProvidedLoggerUtil;
using LoggerCategories = BelvaZo.LoggerCategoryUtil.LoggerCategories;

namespace DalneVel.Tools.Cassandra.Database
{
    /// <summary>
    /// A console tool for generating configuration files and
    /// cleaning the database
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Threads that take the default culture format and parse with the invariant culture,
            // whatever the machine's locale.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
            // Relative paths, such as the generated yaml files and the log file, resolve next to
            // the executable rather than in the launch directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                // Parse options
                Parser.Default.ParseArguments<GenerateOptions, CleanOptions>(args).MapResult(
                    (GenerateOptions opts) => Generate(opts),
                    (CleanOptions opts) => Clean(opts),
                    (errs) =>
                    {
                        foreach (var e in errs)
                        {
                            Console.WriteLine("Parse error: {0}", e);
                        }
                        return false;
                    });
            }
            catch (Exception ex)
            {
                // Failures from Clean arrive here, usually as an AggregateException from Wait
                // wrapping the original error.
                Console.WriteLine("Exception occurred: {0}", ex);
            }

            Console.WriteLine("Press any key to exit...");
            // Blocks until a key is pressed so the console window stays open; this throws when
            // input is redirected.
            Console.ReadKey();
        }

        private static bool Generate(GenerateOptions opt)
        {
            Console.WriteLine("Generate: config = {0}", opt.Config);
            // Without --config the generate verb only prints and writes nothing.
            if (opt.Config)
            {
                YamlParser.SerializeDefault<Settings>("settings.yaml", OverwriteBehaviour.Append);
                YamlParser.SerializeDefault<DatabaseConfig>("db.yaml", OverwriteBehaviour.Append);
                Console.WriteLine("Generated configuration files!");
            }

            return true;
        }

        private static bool Clean(CleanOptions opt)
        {
            // Logging must be configured before GetLogger below; this call is outside the try, so
            // an unknown log level throws before any logger exists.
            InitLogging();

            var logger = LoggerUtil.GetLogger(LoggerCategories.Tools.Database.Cassandra, "Tools.Cassandra");
            // The file output flushes on a timer only, so whatever the run wrote is flushed here,
            // also when the clean fails.
            try
            {
                logger.Debug("Clean: loading settings");

                var settings = Settings.Instance;
                var config = DatabaseConfig.Instance;
                var cleaningManager = new CleaningManager(settings, config);

                // Both flags may be given, and then the large partition is cleaned first and the
                // rest after it; with neither flag, nothing is deleted after connecting.
                if (opt.LargePartition)
                {
                    logger.Info("Clean: large partition");
                    cleaningManager.DeleteGlobalPartition().Wait();
                }

                if (opt.SmallPartition)
                {
                    logger.Info("Clean: small partition");
                    cleaningManager.DeleteAllPartitions().Wait();
                }
            }
            finally
            {
                logger.Flush();
            }

            return true;
        }

        private static void InitLogging()
        {
            var now = DateTime.Now;
            var settings = Settings.Instance;

            // Setup file and console log with given log levels
            var logConfig = LoggerConfiguration.Create();
            var consoleLogLevel = ParseLogLevel(settings.LogLevelConsole);
            var fileLogLevel = ParseLogLevel(settings.LogLevelFile);

            logConfig.AddRule(LoggerConfigRule.Create(consoleLogLevel, LoggerCategories.Tools.Database.Cassandra, true, true, new ConsoleLoggerProvider()));
            // Each run writes a new log file named by its start time, down to milliseconds.
            logConfig.AddRule(LoggerConfigRule.Create(fileLogLevel, LoggerCategories.Tools.Database.Cassandra, true, true, new FileLoggerProvider($"logging_{now:yyyy_MM_dd_HH_mm_ss_fff}.txt", 10 * 1024 * 1024)));
            LoggerUtil.SetLogging(logConfig, false);
        }

        private static LogLevel ParseLogLevel(string logLevel)
        {
            // Comparison ignores case, so "info" and "Info" both map to LogLevel.Info; any other
            // value, null included, throws ArgumentException.
            if (string.Equals(logLevel, "TRACE", StringComparison.InvariantCultureIgnoreCase)) return LogLevel.Trace;
            if (string.Equals(logLevel, "DEBUG", StringComparison.InvariantCultureIgnoreCase)) return LogLevel.Debug;
            if (string.Equals(logLevel, "INFO", StringComparison.InvariantCultureIgnoreCase)) return LogLevel.Info;
            if (string.Equals(logLevel, "WARN", StringComparison.InvariantCultureIgnoreCase)) return LogLevel.Warn;
            if (string.Equals(logLevel, "ERROR", StringComparison.InvariantCultureIgnoreCase)) return LogLevel.Error;
            if (string.Equals(logLevel, "FATAL", StringComparison.InvariantCultureIgnoreCase)) return LogLevel.Fatal;
            throw new ArgumentException("logLevel");
        }
    }
}
