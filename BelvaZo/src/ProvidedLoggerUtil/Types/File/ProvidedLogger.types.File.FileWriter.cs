/*
 * Appends text lines to a file with buffering and size-based rotation. Writes only fill the
 * StreamWriter buffer; a timer calls Flush every FlushInterval. Each flush checks the stream
 * length and, at or above MaxFileLength, closes the file, renames it with a timestamp and opens a
 * fresh one. Calls from users and from the timer thread all pass through writeLock.
 * CreateAndBackupExisting first moves earlier log files into a backup folder.
 */
using System;
using System.Linq;
using System.IO;
using System.Timers;

namespace BelvaZo.ProvidedLoggerUtil.Types.File
{
    internal class FileWriter: IDisposable
    {
        private FileWriter(FileWrapper file, int maxFileLength, TimeSpan flushInterval)
        {
            this.File = file ?? throw new ArgumentNullException(nameof(file));
            this.MaxFileLength = maxFileLength;
            this.FlushInterval = flushInterval;
        }

        internal static FileWriter CreateAndBackupExisting(FileWrapper file, int maxFileLength, TimeSpan flushInterval)
        {
            var fileWriter = new FileWriter(file, maxFileLength, flushInterval);
            // Backup runs before Reset so the log file is moved away before it is reopened, and
            // the writer starts on an empty file.
            fileWriter.BackupExistingFiles();
            fileWriter.Reset();
            return fileWriter;
        }

        internal static FileWriter Create(FileWrapper file, int maxFileLength, TimeSpan flushInterval)
        {
            var fileWriter = new FileWriter(file, maxFileLength, flushInterval);
            fileWriter.Reset();
            return fileWriter;
        }

        /// <summary>
        /// Local time in year.month.day-hour.minute.second.millisecond form, used in archive names.
        /// </summary>
        private static string DateTimeNow => DateTime.Now.ToString("yyyy.MM.dd-HH.mm.ss.fff");
        /// <summary>
        /// Guards the stream, writer and timer, which timer callbacks on pool threads touch
        /// alongside callers.
        /// </summary>
        private readonly object writeLock = new object();
        private Timer FlushTimer { get; set; }
        private FileStream FileStream { get; set; }
        private StreamWriter StreamWriter { get; set; }
        private FileWrapper File { get; }
        private int MaxFileLength { get; }
        public TimeSpan FlushInterval { get; }

        public void Flush()
        {
            lock (this.writeLock)
            {
                this.StreamWriter.Flush();
                // Length is checked after the flush so buffered text counts toward the limit; the
                // file can still pass it by whatever was written since the last flush.
                this.ArchiveFileIfMaxLengthReached();
            }
        }

        public void Write(string text)
        {
            lock (this.writeLock)
            {
                // AutoFlush is off, so this only buffers until Flush, the timer or a full
                // StreamWriter buffer.
                this.StreamWriter.WriteLine(text);
            }
        }
        
        public void Dispose()
        {
            lock (this.writeLock)
            {
                this.FlushTimer.Dispose();
                this.StreamWriter.Dispose();
                this.FileStream.Dispose();
            }
        }

        private void Reset()
        {
            // Append creates a missing file and writes at its end; ReadWrite sharing lets others
            // read and write the file meanwhile.
            this.FileStream = new FileStream(this.File.Path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            this.StreamWriter = new StreamWriter(this.FileStream) {AutoFlush = false};
            // Interval in milliseconds, 10 s giving 10000; the timer repeats and raises Elapsed on
            // a pool thread.
            this.FlushTimer = new Timer(this.FlushInterval.TotalMilliseconds);
            this.FlushTimer.Elapsed += (s, e) => this.Flush();
            this.FlushTimer.Start();
        }

        private void ArchiveFileIfMaxLengthReached()
        {
            if (this.FileStream.Length < this.MaxFileLength) return;

            // Closes the timer and handle so the file can be moved. Monitor locks are reentrant,
            // so this nested lock inside Flush does not deadlock. Reset then opens a new file and
            // timer, also when the move fails, so a failed rotation does not stop the logging.
            this.Dispose();
            // Same directory and extension with the timestamp between, e.g. "app.txt" becomes
            // "app-<timestamp>.txt".
            var archiveFilePath = System.IO.Path.Combine(File.Directory, this.File.NameWithoutExtension + "-" + FileWriter.DateTimeNow + this.File.Extension);
            try
            {
                System.IO.File.Move(this.File.Path, archiveFilePath);
            }
            finally
            {
                this.Reset();
            }
        }

        private void BackupExistingFiles()
        {
            try
            {   //will just archive all previous formatted files.
                // The backup folder sits beside the log file as "<name>-backup" and is emptied
                // first, so it holds only the files moved in by the latest backup.
                var backupDirectory = System.IO.Path.Combine(this.File.Directory, this.File.NameWithoutExtension + "-backup");
                System.IO.Directory.CreateDirectory(backupDirectory);

                new DirectoryInfo(backupDirectory).EnumerateFiles().ToList()
                    .ForEach(f => f.Delete());

                // Every file in the log directory whose name starts with the base name moves,
                // including the current log, earlier archives and also names like "app2.txt" for
                // base "app"; the first failure stops the moves and is swallowed.
                new DirectoryInfo(this.File.Directory).EnumerateFiles().Where(f => f.Name.StartsWith(this.File.NameWithoutExtension)).ToList()
                    .ForEach(f => System.IO.File.Move(f.FullName, System.IO.Path.Combine(backupDirectory, f.Name)));
            }
            catch
            {
                //unneccesary
            }
        }
    }
}
