using System;
using System.IO;
using System.Text;
using BelvaZo.ProvidedLoggerUtil.Types;

namespace BelvaZo.ProvidedLoggerUtil.Types.Memory
{
    /// <summary>
    ///     Note: This should only be used for testing purposes; this logger type is limited. Disposal of this type does
    ///     not cause disposal of the <see cref="MemoryStream" />. After disposal, you may re-use the MemoryStream by Getting
    ///     the buffer - or by using the ToArray method.
    /// </summary>
    /// <seealso cref="BelvaZo.ProvidedLoggerUtil.Types.AProvidedLogger" />
    internal class MemoryLogger: AProvidedLogger
    {
        private MemoryLogger(IFormatter<string> formatter, StreamWriter streamWriter, bool includeScope)
            : base(includeScope)
        {
            this.Formatter = formatter;
            this.StreamWriter = streamWriter;
        }

        private IFormatter<string> Formatter { get; }
        private StreamWriter StreamWriter { get; }

        public static IProvidedLogger Create(System.IO.MemoryStream memoryStream, bool includeScope, IFormatter<string> formatter)
        {
            if (formatter == null) throw new System.ArgumentNullException(nameof(formatter));
            // UTF8Encoding(false, true) writes no BOM and throws on invalid surrogates. A
            // 1024-char buffer means text reaches the stream only on Flush, buffer overflow or
            // dispose. leaveOpen = true keeps the MemoryStream open after the writer is disposed.
            var streamWriter = new StreamWriter(memoryStream, new UTF8Encoding(false, true), 1024, true);
            return new MemoryLogger(formatter, streamWriter, includeScope);
        }

        public override void Flush()
        {
            if (this.Disposed)
                return;

            this.StreamWriter.Flush();
        }

        public override void Initialize() { }
       
        public override void Write(LogEventInfo logEvent)
        {
            if (this.Disposed)
                return;

            // Buffered: the stream lags until Flush.
            this.StreamWriter.WriteLine(this.Formatter.Format(logEvent));
        }

        public override bool Equals(IProvidedLogger other)
        {
            if (other is null)
                return false;

            // Two MemoryLoggers are equal when they write to the same stream with the same
            // IncludeScope.
            return other is MemoryLogger memoryLogger && this.IncludeScope == memoryLogger.IncludeScope
                   && this.StreamWriter.BaseStream == memoryLogger.StreamWriter.BaseStream;
        }

        /// <summary>
        /// Disposing the writer flushes remaining text. Because of leaveOpen, the stream stays
        /// open.
        /// </summary>
        protected override void DisposeInner() => this.StreamWriter?.Dispose();
    }
}
