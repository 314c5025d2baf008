/*
 * Writes formatted events as lines to a file through a FileWriter. Create sets up a
 * FileWriterBuilder for the path, size limit and flush interval with backup enabled, then calls
 * Initialize, which builds the writer, moving earlier log files aside and opening the file. Write
 * and Flush do nothing once the reference counter reports disposal, and DisposeInner disposes the
 * writer. Equality and hashing use IncludeScope and the file path.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace BelvaZo.ProvidedLoggerUtil.Types.File
{
    internal class FileLogger: AProvidedLogger
    {
        private FileLogger(bool includeScope, FileWriterBuilder writerBuilder, IFormatter<string> formatter)
            : base(includeScope)
        {
            this.WriterBuilder = writerBuilder;
            this.Formatter = formatter;
        }

        private FileWriterBuilder WriterBuilder { get; }
        private IFormatter<string> Formatter { get; }
        private FileWriter Writer { get; set; }

        public static IProvidedLogger Create(bool includeScope, string filePath, int maxFileLength, TimeSpan flushInterval, IFormatter<string> formatter)
        {
            if (formatter == null) throw new System.ArgumentNullException(nameof(formatter));
            var fileWriterBuilder = new FileWriterBuilder().WithFilePath(filePath).WithFileMaxLength(maxFileLength)
                .WithFlushInterval(flushInterval).WithBackupFirst(true);
            var fileLogger = new FileLogger(includeScope, fileWriterBuilder, formatter);
            // Without this call Writer would be null at the first Write or Flush.
            fileLogger.Initialize();
            return fileLogger;
        }

        /// <summary>
        /// Each call builds and stores a new writer; with backup enabled that moves the matching
        /// files in the directory again.
        /// </summary>
        public override void Initialize() => this.Writer = this.WriterBuilder.Build();

        public override void Flush()
        {
            if (this.Disposed)
                return;

            this.Writer.Flush();
        }

        public override void Write(LogEventInfo logEvent)
        {
            if (this.Disposed)
                return;

            var text = this.Formatter.Format(logEvent);
            this.Writer.Write(text);
        }

        public override bool Equals(IProvidedLogger other)
        {
            if (other is FileLogger fileLogger)
                return this.Equals(fileLogger);

            return false;
        }
        
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            return obj.GetType() == this.GetType() && Equals((FileLogger)obj);
        }

        public override int GetHashCode() => (base.GetHashCode() * 397) ^ (WriterBuilder.FilePath != null ? WriterBuilder.FilePath.GetHashCode() : 0);

        protected override void DisposeInner() => this.Writer.Dispose();

        /// <summary>
        /// Paths compare as strings, the same way FileLoggerProvider matches file names.
        /// </summary>
        private bool Equals(FileLogger other) 
            => base.Equals(other) && Equals(this.WriterBuilder.FilePath, other.WriterBuilder.FilePath);
    }
}
