/*
 * Exercises the logging library end to end with xUnit. Each test builds a configuration of rules,
 * installs it on a LoggerInstance (one test uses the process-wide LoggerUtil), gets loggers for
 * categories and writes through them. It then reads back what reached a MemoryStream, a redirected
 * console or a callback. The tests share the "Process-wide logging" collection, so xUnit runs them
 * one after another rather than in parallel. That matters because one test swaps Console.Out and
 * sets LoggerUtil's global configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BelvaZo;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil;
using Xunit;

namespace Tests.BelvaZo
{
    /// <summary>
    /// Rules, levels, categories, merging and scopes, as a caller of the library uses them.
    /// </summary>
    [Collection("Process-wide logging")]
    public class LoggingTests
    {
        /// <summary>
        /// Wraps a single rule in a fresh configuration; tests that need more add them to the
        /// returned object with AddRule. The flags say whether the rule reaches sub-categories and
        /// whether its outputs receive messages logged through a scope.
        /// </summary>
        private static LoggerConfiguration Rule(LogLevel level, ILoggerCategory category, bool includeSubLevels, bool includeScope, ILoggerProvider provider)
        {
            var configuration = LoggerConfiguration.Create();
            configuration.AddRule(LoggerConfigRule.Create(level, category, includeSubLevels, includeScope, provider));
            return configuration;
        }

        /// <summary>
        /// Flushes first so the logger's output is in the stream, then decodes the whole stream as
        /// UTF-8. The stream is never cleared, so a second Read of the same stream returns the
        /// earlier text too.
        /// </summary>
        private static string Read(ILogger logger, MemoryStream stream)
        {
            logger.Flush();
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        [Fact]
        public void Readme_example_logs_through_LoggerUtil_to_the_console()
        {
            var console = new StringWriter();
            // Console.Out is swapped for a StringWriter and restored in finally, so a failure
            // inside does not leave later tests writing into the captured writer.
            var previous = Console.Out;
            Console.SetOut(console);
            try
            {
                var configuration = LoggerConfiguration.Create();
                configuration.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Monitor, true, false, new ConsoleLoggerProvider()));
                LoggerUtil.SetLogging(configuration);

                // Monitor.Memory is a child of Monitor and the rule includes sub-levels, so Info
                // reaches the console, while Debug is below Info and is dropped.
                using var logger = LoggerUtil.GetLogger(LoggerCategories.Monitor.Memory);
                logger.Info("Free memory: {0} MiB", 512);
                logger.Debug("not written: below Info");
            }
            finally
            {
                Console.SetOut(previous);
            }

            // Each console line ends in "|LEVEL|category|message", with the level padded to five
            // characters, hence "|INFO |".
            var lines = console.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains(lines, line => line.EndsWith("|INFO |Monitor.Memory|Free memory: 512 MiB"));
            Assert.DoesNotContain(lines, line => line.Contains("not written"));
        }

        [Fact]
        public void Levels_below_the_rule_are_filtered_and_Off_disables_everything()
        {
            using var instance = LoggerInstance.Create();
            var stream = new MemoryStream();
            instance.SetLogging(Rule(LogLevel.Warn, LoggerCategories.Monitor, false, false, new MemoryLoggerProvider(stream)));
            using var logger = instance.GetLogger(LoggerCategories.Monitor);

            // A Warn rule enables Warn and every level above it, so Info is off while Error and
            // Fatal are on.
            Assert.False(logger.IsInfoEnabled);
            Assert.True(logger.IsWarnEnabled);
            Assert.True(logger.IsFatalEnabled);
            logger.Info("info");
            logger.Warn("warn");
            logger.Error("error");
            // Substring(24) drops a fixed 24-character prefix ahead of the padded level, leaving
            // for example "WARN |Monitor|warn".
            Assert.Equal(new[] { "WARN |Monitor|warn", "ERROR|Monitor|error" },
                         Read(logger, stream).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Substring(24)));

            using var offInstance = LoggerInstance.Create();
            var offStream = new MemoryStream();
            offInstance.SetLogging(Rule(LogLevel.Off, LoggerCategories.Monitor, false, false, new MemoryLoggerProvider(offStream)));
            using var offLogger = offInstance.GetLogger(LoggerCategories.Monitor);
            // With an Off rule, IsEnabled is false for every level in AllLogLevels and for Off
            // itself, so even Fatal writes nothing.
            Assert.DoesNotContain(LogLevel.AllLogLevels.Append(LogLevel.Off), offLogger.IsEnabled);
            offLogger.Fatal("fatal");
            Assert.Equal(string.Empty, Read(offLogger, offStream));
        }

        [Fact]
        public void A_rule_reaches_sub_categories_only_when_it_includes_them()
        {
            using var instance = LoggerInstance.Create();
            var withSubs = new MemoryStream();
            var withoutSubs = new MemoryStream();
            // Two rules at Trace, the lowest level, so Debug passes both: Tools with sub-levels to
            // withSubs, and Tools.Database without sub-levels to withoutSubs.
            var configuration = Rule(LogLevel.Trace, LoggerCategories.Tools, true, false, new MemoryLoggerProvider(withSubs));
            configuration.AddRule(LoggerConfigRule.Create(LogLevel.Trace, LoggerCategories.Tools.Database, false, false, new MemoryLoggerProvider(withoutSubs)));
            instance.SetLogging(configuration);

            // The additional name is appended to the category path, and the logger still counts as
            // a descendant of Tools.
            using var cassandra = instance.GetLogger(LoggerCategories.Tools.Database.Cassandra, "Cleaner");
            using var database = instance.GetLogger(LoggerCategories.Tools.Database);
            // DataGateway.Cassandra shares the leaf name Cassandra but lies under another root, so
            // neither rule reaches it.
            using var elsewhere = instance.GetLogger(LoggerCategories.DataGateway.Cassandra);
            cassandra.Debug("deep");
            database.Debug("middle");
            elsewhere.Debug("sibling");

            Assert.Equal("Tools.Database.Cassandra.Cleaner", cassandra.Name);
            // withSubs gets both the deep and the middle message. withoutSubs, read through the
            // database logger, gets only the message logged on Tools.Database itself.
            var all = Read(cassandra, withSubs);
            Assert.Contains("|Tools.Database.Cassandra.Cleaner|deep", all);
            Assert.Contains("|Tools.Database|middle", all);
            Assert.DoesNotContain("sibling", all);
            var direct = Read(database, withoutSubs);
            Assert.Contains("|Tools.Database|middle", direct);
            Assert.DoesNotContain("deep", direct);
        }

        [Fact]
        public void A_callers_formatter_and_function_receive_each_message()
        {
            var received = new List<string>();
            using var instance = LoggerInstance.Create();
            // The custom provider pairs a formatter with a callback; the callback receives the
            // identifier given here and whatever the formatter returns.
            instance.SetLogging(Rule(LogLevel.Info, LoggerCategories.Spectrum, true, false,
                                     new CustomFuncLoggerProvider(new UpperFormatter(), "spectrum", (identifier, message) => received.Add(identifier + ":" + message))));
            using var logger = instance.GetLogger(LoggerCategories.Spectrum);

            logger.Info("peak at {0}", 42);

            // UpperFormatter uppercases the message template as it stands, so the argument is
            // never substituted: "{0}" stays in the text and 42 is not written.
            Assert.Equal(new[] { "spectrum:PEAK AT {0}" }, received);
        }

        [Fact]
        public void A_later_configuration_merges_reloads_loggers_and_raises_the_handlers()
        {
            using var instance = LoggerInstance.Create();
            var changes = new List<string>();
            // Collects the names of the categories that each SetLogging call reports as changed.
            instance.ConfigurationChanged += (configuration, categories) => changes.AddRange(categories.Select(c => c.Name));
            var first = new MemoryStream();
            var second = new MemoryStream();
            instance.SetLogging(Rule(LogLevel.Warn, LoggerCategories.Monitor, true, false, new MemoryLoggerProvider(first)));
            using var logger = instance.GetLogger(LoggerCategories.Monitor.Processor);
            Assert.False(logger.IsInfoEnabled);

            // Without the overwrite flag this configuration is merged in. Monitor's Warn rule with
            // sub-levels stays, and Monitor.Processor gains an Info rule writing to the second
            // stream. The existing logger sees the change without being fetched again.
            instance.SetLogging(Rule(LogLevel.Info, LoggerCategories.Monitor.Processor, false, false, new MemoryLoggerProvider(second)));
            logger.Info("after merge");
            logger.Error("to both");

            // One name per call so far: Monitor from the first SetLogging and Monitor.Processor
            // from the merge. The third call comes after this check.
            Assert.Equal(new[] { "Monitor", "Monitor.Processor" }, changes);
            // Info meets only the new rule and reaches the second stream alone, while Error meets
            // both rules and reaches both streams.
            Assert.DoesNotContain("after merge", Read(logger, first));
            Assert.Contains("to both", Read(logger, first));
            Assert.Contains("after merge", Read(logger, second));

            // Passing true replaces the existing rules instead of merging, so only Fatal on
            // Monitor remains and the same logger now has Error off.
            instance.SetLogging(Rule(LogLevel.Fatal, LoggerCategories.Monitor, true, false, new MemoryLoggerProvider(new MemoryStream())), true);
            Assert.False(logger.IsErrorEnabled);
        }

        [Fact]
        public void Merging_keeps_one_copy_of_an_equal_rule_and_appends_new_ones()
        {
            var provider = new ConsoleLoggerProvider();
            var configuration = Rule(LogLevel.Info, LoggerCategories.Monitor, true, true, provider);
            // This rule has the same level, category and flags, but a separate
            // ConsoleLoggerProvider instance. The merge still keeps a single copy of the Monitor
            // rule, as the expected configuration and the provider list checked below show.
            var same = Rule(LogLevel.Info, LoggerCategories.Monitor, true, true, new ConsoleLoggerProvider());
            same.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Spectrum, true, true, provider));

            // AggregateWith changes configuration in place and returns a set of categories. The
            // set includes Monitor even though an equal Monitor rule was already present.
            var affected = configuration.AggregateWith(same);

            var expected = Rule(LogLevel.Info, LoggerCategories.Monitor, true, true, provider);
            expected.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Spectrum, true, true, provider));
            Assert.Equal(expected, configuration);
            Assert.Equal(expected.GetHashCode(), configuration.GetHashCode());
            Assert.Equal(new ILoggerCategory[] { LoggerCategories.Monitor, LoggerCategories.Spectrum }, affected.OrderBy(c => c.Name));
            // Merging an empty configuration reports no category. A configuration of another
            // ILoggerConfiguration type is refused with InvalidOperationException.
            Assert.Empty(configuration.AggregateWith(LoggerConfiguration.Create()));
            Assert.Throws<InvalidOperationException>(() => configuration.AggregateWith(new OtherConfiguration()));

            // A rule that differs only in its outputs gains them, instead of being added beside.
            var memory = new MemoryLoggerProvider(new MemoryStream());
            configuration.AggregateWith(Rule(LogLevel.Info, LoggerCategories.Monitor, true, true, memory));
            // Monitor still has exactly one rule, and its providers keep their order: the original
            // first, the memory provider appended.
            Assert.Equal(new ILoggerProvider[] { provider, memory }, Assert.Single(configuration.GetRules(LoggerCategories.Monitor)).LoggerProviders);

            // The categories are read at once, so rules added while a caller walks them do not disturb it.
            foreach (var category in configuration.ContainedCategories) configuration.AddRule(LoggerConfigRule.Create(LogLevel.Warn, category, false, false, provider));
        }

        [Fact]
        public void A_scope_writes_to_the_scope_loggers_outputs_that_include_scope()
        {
            using var instance = LoggerInstance.Create();
            var scoped = new MemoryStream();
            var unscoped = new MemoryStream();
            // Both rules are Debug on Monitor without sub-levels, and only the first includes
            // scopes. Spectrum has no rule, so the silent logger writes nothing on its own.
            var configuration = Rule(LogLevel.Debug, LoggerCategories.Monitor, false, true, new MemoryLoggerProvider(scoped));
            configuration.AddRule(LoggerConfigRule.Create(LogLevel.Debug, LoggerCategories.Monitor, false, false, new MemoryLoggerProvider(unscoped)));
            instance.SetLogging(configuration);
            using var owner = instance.GetLogger(LoggerCategories.Monitor);
            using var silent = instance.GetLogger(LoggerCategories.Spectrum);

            // The scope is begun on owner; passing it to silent's Info sends that message to the
            // scoped stream although Spectrum has no rule.
            var scope = owner.BeginScope();
            silent.Info("through the scope", scope);
            silent.Info("without a scope");
            // A child scope begun on silent with the owner's scope as parent; Trace is below the
            // Debug rule behind it, so the message is dropped.
            silent.Trace("below the scope level", silent.BeginScope(scope));

            var text = Read(owner, scoped);
            Assert.Contains("|Spectrum|through the scope", text);
            Assert.DoesNotContain("without a scope", text);
            Assert.DoesNotContain("below the scope level", text);
            // The rule without scopes gets nothing here, since the messages came only through the
            // scope and owner logged nothing itself.
            Assert.Equal(string.Empty, Read(owner, unscoped));
        }

        /// <summary>
        /// Returns only the message template in upper case, ignoring the arguments and the
        /// category.
        /// </summary>
        private class UpperFormatter : IFormatter<string>
        {
            public string Format(LogEventInfo logEvent) => logEvent.Message.ToUpperInvariant();
        }

        /// <summary>
        /// A second ILoggerConfiguration implementation with no rules, used only to make
        /// AggregateWith refuse a foreign type.
        /// </summary>
        private class OtherConfiguration : ILoggerConfiguration
        {
            public IEnumerable<ILoggerCategory> ContainedCategories => Enumerable.Empty<ILoggerCategory>();
            public IEnumerable<LoggerConfigRule> GetRules(ILoggerCategory category) => Enumerable.Empty<LoggerConfigRule>();
            public HashSet<ILoggerCategory> AggregateWith(ILoggerConfiguration configuration) => new HashSet<ILoggerCategory>();
        }
    }
}
