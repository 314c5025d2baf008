/*
 * Provides loggers that write to one file path, sharing one FileLogger through
 * LoggerProviderFactory until it can no longer be shared. Each new logger rotates the file at
 * MaxFileLength bytes and flushes every 10 seconds. Providers compare equal by file name string
 * alone.
 */
using System;
using BelvaZo.ProvidedLoggerUtil.Types;
using BelvaZo.ProvidedLoggerUtil.Types.File;

namespace BelvaZo.ProvidedLoggerUtil
{
    [Serializable]
    public class FileLoggerProvider: ILoggerProvider, IEquatable<ILoggerProvider>, IEquatable<FileLoggerProvider>
    {
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes.
        /// </summary>
        private const int DefaultMaxFileLength = 10 * 1024 * 1024;

        public FileLoggerProvider(string fileName, int maxFileLength = DefaultMaxFileLength)
            : this(DefaultStringFormatter.Instance, fileName, maxFileLength) { }

        public FileLoggerProvider(IFormatter<string> formatter, string fileName, int maxFileLength = DefaultMaxFileLength)
        {
            this.Formatter = formatter ?? throw new ArgumentNullException(nameof(formatter));
            this.FileName = fileName;
            this.MaxFileLength = maxFileLength;
            this.Factory = new LoggerProviderFactory<string>(CreateNew, formatter);
        }

        private LoggerProviderFactory<string> Factory { get; }
        private IFormatter<string> Formatter { get; }
        private string FileName { get; }
        private int MaxFileLength { get; }

        public IProvidedLogger CreateLogger(bool includeScope) => this.Factory.GetOrCreate(includeScope);  

        /// <summary>
        /// The flush interval is fixed here; only the path, size limit and formatter come from the
        /// constructor.
        /// </summary>
        private IProvidedLogger CreateNew(IFormatter<string> formatter, bool includeScope)
            => FileLogger.Create(includeScope, this.FileName, this.MaxFileLength, TimeSpan.FromSeconds(10), formatter);

        public bool Equals(ILoggerProvider other) => this.Equals(other as FileLoggerProvider);

        /// <summary>
        /// Plain string equality, so a relative path and the absolute path to the same file are not
        /// equal.
        /// </summary>
        public bool Equals(FileLoggerProvider other) =>
            other != null && this.FileName == other.FileName;
    }
}
