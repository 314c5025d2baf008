/*
 * Checks how a file output backs up earlier log files, shares one open file between loggers and is
 * rebuilt after its last logger lets go. It also checks how a FileLogger flushes on a timer,
 * rotates past its size limit and recovers from a failed rotation. Finally it checks how providers
 * and LoggerProviderFactory give out one output counted per holder, where only the last Dispose
 * closes it. Some of those closes happen while a flush throws, and the checks cover that too. Each
 * test works in its own temporary folder, so the tests never read one another's files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelvaZo;
using BelvaZo.LoggerCategoryUtil;
using BelvaZo.ProvidedLoggerUtil;
using BelvaZo.ProvidedLoggerUtil.Types;
using BelvaZo.ProvidedLoggerUtil.Types.File;
using Xunit;

namespace Tests.BelvaZo
{
    /// <summary>
    /// The file output, and outputs shared by reference count.
    /// </summary>
    public class OutputTests
    {
        private static string NewDirectory()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call yields a fresh
            // folder under the temp path.
            var directory = Path.Combine(Path.GetTempPath(), "belvazo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }

        private static string ReadShared(string path)
        {
            // File.ReadAllText opens with FileShare.Read, which fails while the output still holds
            // the file open for writing. Sharing ReadWrite lets the test read it anyway.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void File_output_backs_up_earlier_files_writes_and_is_released_by_its_last_logger()
        {
            var directory = NewDirectory();
            var path = Path.Combine(directory, "app.log");
            // These set up an earlier log, an older archive matching app-*.log, and a backup
            // folder holding a stale file.
            File.WriteAllText(path, "earlier run");
            File.WriteAllText(Path.Combine(directory, "app-2020.log"), "earlier archive");
            Directory.CreateDirectory(Path.Combine(directory, "app-backup"));
            File.WriteAllText(Path.Combine(directory, "app-backup", "stale.log"), "stale");

            using var instance = LoggerInstance.Create();
            var configuration = LoggerConfiguration.Create();
            configuration.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Monitor, true, false, new FileLoggerProvider(path)));
            instance.SetLogging(configuration);
            var first = instance.GetLogger(LoggerCategories.Monitor);
            var second = instance.GetLogger(LoggerCategories.Monitor.Memory);

            // Once the loggers exist, both earlier files sit in app-backup and stale.log is gone,
            // so the backup folder holds only what this start moved there.
            Assert.Equal(new[] { "app-2020.log", "app.log" }, Directory.GetFiles(Path.Combine(directory, "app-backup")).Select(Path.GetFileName).OrderBy(n => n));
            first.Info("one");
            // The output stays open here because the second logger still holds it, so "two" still
            // reaches the same file.
            first.Dispose();
            second.Info("two");
            // Flush pushes the buffered line to disk before the file is read.
            second.Flush();
            var text = ReadShared(path);
            // Each line carries the level padded to five characters, so "INFO " keeps a trailing
            // space, then the category path and the message.
            Assert.Contains("|INFO |Monitor|one", text);
            Assert.Contains("|INFO |Monitor.Memory|two", text);
            second.Dispose();

            // Released by its last logger, the output is built anew for the next one, which backs
            // up the file the first two wrote.
            using var third = instance.GetLogger(LoggerCategories.Monitor);
            // The rebuilt output moved the file to app-backup and released it, so a plain read
            // works here; the new app.log starts empty.
            Assert.Contains("|INFO |Monitor.Memory|two", File.ReadAllText(Path.Combine(directory, "app-backup", "app.log")));
            Assert.Equal(string.Empty, ReadShared(path));
        }

        [Fact]
        public void File_writer_flushes_on_its_timer_and_rotates_at_the_size_limit()
        {
            var directory = NewDirectory();
            var path = Path.Combine(directory, "rot.txt");
            // The limit of 10 is already passed by "first line" plus a newline, and the output is
            // flushed every 50 ms.
            var output = FileLogger.Create(false, path, 10, TimeSpan.FromMilliseconds(50), new PlainFormatter());

            output.Write(Event("first line"));
            var deadline = DateTime.Now.AddSeconds(5);
            while (Directory.GetFiles(directory).Length < 2 && DateTime.Now < deadline) Thread.Sleep(20);

            var archive = Directory.GetFiles(directory).Single(f => f != path);
            // The archive keeps the base name and extension, with a timestamp down to milliseconds
            // between them.
            Assert.Matches(@"rot-\d{4}\.\d\d\.\d\d-\d\d\.\d\d\.\d\d\.\d{3}\.txt$", archive);
            Assert.Equal("first line" + Environment.NewLine, File.ReadAllText(archive));
            output.Write(Event("second"));
            output.Flush();
            // "second" plus a newline stays under the limit, so it remains alone in the fresh
            // rot.txt.
            Assert.Equal("second" + Environment.NewLine, ReadShared(path));

            // A rotation that fails, here because the file was removed, leaves the writer working.
            File.Delete(path);
            output.Write(Event("into the removed file"));
            // The flush into the deleted file may throw an IOException; the test only needs the
            // writer to work afterwards.
            try { output.Flush(); } catch (IOException) { }
            output.Write(Event("third"));
            output.Flush();
            // Only "third" appears, so the line written into the removed file did not carry over
            // to the new file.
            Assert.Equal("third" + Environment.NewLine, ReadShared(path));
            ((IDisposable)output).Dispose();
        }

        [Fact]
        public void Provider_factories_hand_out_one_output_until_the_last_holder_releases_it()
        {
            var provider = new MemoryLoggerProvider(new MemoryStream());
            // Both calls return one output with a holder count of 2, whatever the boolean
            // argument.
            var first = provider.CreateLogger(false);
            var second = provider.CreateLogger(true);
            Assert.Same(first, second);
            Assert.Equal(2, first.Count);

            first.Dispose();
            // The first Dispose only lowers the count; the second one closes the output. After
            // that, the provider builds a new output.
            Assert.False(first.Disposed);
            second.Dispose();
            Assert.True(first.Disposed);
            Assert.NotSame(first, provider.CreateLogger(false));
            // Outputs from different providers never compare equal.
            Assert.False(provider.CreateLogger(false).Equals((object)new ConsoleLoggerProvider().CreateLogger(false)));

            // An output whose flush fails is still released, and the logger's levels switched off.
            using var instance = LoggerInstance.Create();
            var stream = new MemoryStream();
            var configuration = LoggerConfiguration.Create();
            configuration.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Monitor, false, false, new MemoryLoggerProvider(stream)));
            instance.SetLogging(configuration);
            var logger = instance.GetLogger(LoggerCategories.Monitor);
            var output = logger.GetTargetsFor(LogLevel.Info, false).Single();
            logger.Info("buffered");
            // Disposing the stream makes the next flush fail.
            stream.Dispose();
            // The failed flush comes out as an AggregateException from Dispose, yet the output is
            // closed and Info is switched off.
            Assert.Throws<AggregateException>(() => logger.Dispose());
            Assert.True(output.Disposed);
            Assert.False(logger.IsInfoEnabled);

            // Nor does a failing output keep the other loggers from releasing theirs, on a reload
            // or when the instance is disposed.
            var reloaded = LoggerInstance.Create();
            var closed = new MemoryStream();
            configuration = LoggerConfiguration.Create();
            configuration.AddRule(LoggerConfigRule.Create(LogLevel.Info, LoggerCategories.Monitor, true, false, new MemoryLoggerProvider(closed)));
            reloaded.SetLogging(configuration);
            var one = reloaded.GetLogger(LoggerCategories.Monitor);
            reloaded.GetLogger(LoggerCategories.Monitor.Memory);
            output = one.GetTargetsFor(LogLevel.Info, false).Single();
            one.Info("buffered");
            closed.Dispose();
            // Reapplying the configuration with the second argument true flushes the old outputs.
            // The closed stream makes that throw, but the logger keeps working afterwards.
            Assert.Throws<AggregateException>(() => reloaded.SetLogging(configuration, true));
            one.Info("buffered again");
            Assert.Throws<AggregateException>(() => reloaded.Dispose());
            // Even after two failed releases, the output ends up disposed.
            Assert.True(output.Disposed);

            var created = 0;
            var factory = new LoggerProviderFactory(includeScope =>
            {
                // The counter shows the delegate runs only once while an output is held; each call
                // would get its own folder.
                created++;
                return FileLogger.Create(includeScope, Path.Combine(NewDirectory(), "shared.log"), 1024, TimeSpan.FromSeconds(10), new PlainFormatter());
            });
            var a = factory.GetOrCreate(false);
            var b = factory.GetOrCreate(false);
            Assert.Same(a, b);
            Assert.Equal(1, created);
            a.Dispose();
            Assert.False(a.Disposed);
            b.Dispose();
            Assert.True(a.Disposed);
        }

        private static LogEventInfo Event(string message) => LogEventInfo.Create(null, LogLevel.Info, message, NullScope.Instance);

        /// <summary>
        /// The formatter returns only the message, so file contents equal each message plus the
        /// newline the writer adds.
        /// </summary>
        private class PlainFormatter : IFormatter<string>
        {
            public string Format(LogEventInfo logEvent) => logEvent.Message;
        }
    }
}
