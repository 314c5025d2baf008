/*
 * Runs Program's private static verbs through reflection in the current working folder. Generate
 * writes settings.yaml and db.yaml only when Config is set. Clean against a missing keyspace
 * fails, yet its log file holds the debug and info lines, while the console shows only info.
 * ParseLogLevel turns a level name into a LogLevel.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelvaZo;
using DalneVel.Tools.Cassandra.Database;
using Xunit;

namespace Tests.Tool
{
    /// <summary>
    /// The verbs as Program runs them, in the current folder. Settings.Instance reads the files
    /// once a process, so this is the only test that runs Clean.
    /// </summary>
    [Collection("Process-wide logging")]
    public class ProgramTests
    {
        private static object Run(string method, object argument)
        {
            try
            {
                return typeof(CleaningManager).Assembly.GetType("DalneVel.Tools.Cassandra.Database.Program")
                    .GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { argument });
            }
            catch (TargetInvocationException exception)
            {
                // Rethrowing the inner exception lets the asserts see the verb's own exception
                // type.
                throw exception.InnerException;
            }
        }

        [Fact]
        public void Generate_writes_the_files_and_a_failed_clean_still_leaves_the_whole_log()
        {
            // File.Delete does nothing when the file is absent, so a clean folder is fine.
            File.Delete("settings.yaml");
            File.Delete("db.yaml");
            Run("Generate", new GenerateOptions());
            // Default options generate no files.
            Assert.False(File.Exists("settings.yaml") || File.Exists("db.yaml"));
            Run("Generate", new GenerateOptions { Config = true });
            Assert.Contains("logging.level.file: 'DEBUG'", File.ReadAllText("settings.yaml"));

            var keyspace = "missing_" + Guid.NewGuid().ToString("N");
            // Pointing db.yaml at a keyspace that does not exist makes Clean fail once it
            // connects.
            File.WriteAllText("db.yaml", File.ReadAllText("db.yaml").Replace("'RENNENEX'", $"'{keyspace}'"));
            // Recording the earlier logs lets Except pick out the single log this run creates.
            var earlierLogs = Directory.GetFiles(".", "logging_*.txt");
            var console = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                Assert.Throws<AggregateException>(() => Run("Clean", new CleanOptions()));
            }
            finally
            {
                // The real console is restored even when the assert fails, so later tests still
                // write to it.
                Console.SetOut(previous);
            }

            var log = Directory.GetFiles(".", "logging_*.txt").Except(earlierLogs).Single();
            using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            var lines = reader.ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // The file logs at DEBUG, so the settings line comes first; the console at INFO never
            // shows it.
            Assert.EndsWith("|DEBUG|Tools.Database.Cassandra.Tools.Cassandra|Clean: loading settings", lines[0]);
            Assert.EndsWith("|INFO |Tools.Database.Cassandra.CleaningManager|Connecting to database... ", lines[1]);
            Assert.Contains("|INFO |Tools.Database.Cassandra.CleaningManager|Connecting to database...", console.ToString());
            Assert.DoesNotContain("Clean: loading settings", console.ToString());
        }

        [Fact]
        public void An_unknown_log_level_stops_the_run()
        {
            // Names are matched regardless of case.
            Assert.Equal(LogLevel.Warn, Run("ParseLogLevel", "warn"));
            // An unknown name throws ArgumentException whose message is the parameter name.
            Assert.Equal("logLevel", Assert.Throws<ArgumentException>(() => Run("ParseLogLevel", "LOUD")).Message);
        }
    }
}
