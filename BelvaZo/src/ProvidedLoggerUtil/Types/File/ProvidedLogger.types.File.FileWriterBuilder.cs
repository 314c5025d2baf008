/*
 * Collects file path, size limit (10 MiB by default), flush interval (10 s by default) and backup
 * choice; Build wraps the path in a FileWrapper and opens a FileWriter, backing up earlier files
 * first only when BackupFirst is set.
 */
using System;

namespace BelvaZo.ProvidedLoggerUtil.Types.File
{
    internal class FileWriterBuilder
    {
        /// <summary>
        /// FileLogger reads this for equality and hashing.
        /// </summary>
        internal string FilePath { get; private set; }
        private int MaxFileLengthBytes { get; set; } = 10 * 1024 * 1024;
        private TimeSpan FlushInterval { get; set; } = TimeSpan.FromSeconds(10);
        private bool BackupFirst { get; set; }

        public FileWriterBuilder WithFilePath(string filePath)
        {
            this.FilePath = filePath;
            return this;
        }

        public FileWriterBuilder WithFileMaxLength(int maxFileLengthBytes)
        {
            this.MaxFileLengthBytes = maxFileLengthBytes;
            return this;
        }

        public FileWriterBuilder WithFlushInterval(TimeSpan flushInterval)
        {
            this.FlushInterval = flushInterval;
            return this;
        }

        public FileWriterBuilder WithBackupFirst(bool backupFirst = true)
        {
            this.BackupFirst = backupFirst;
            return this;
        }

        public FileWriter Build()
        {
            // A null FilePath makes FileInfo throw here, not in WithFilePath.
            if (BackupFirst)
                return FileWriter.CreateAndBackupExisting(new FileWrapper(FilePath), this.MaxFileLengthBytes, this.FlushInterval);
            else
                return FileWriter.Create(new FileWrapper(FilePath), this.MaxFileLengthBytes, this.FlushInterval);
        }
    }
}
