using System;
using BelvaZo.ProvidedLoggerUtil.Types;
using BelvaZo.ProvidedLoggerUtil.Types.Memory;

namespace BelvaZo.ProvidedLoggerUtil
{
    /// <summary>
    ///     Note: This should only be used for testing purposes for the most part; this logger type is limited.
    ///     Disposal of this type does not cause disposal of the <see cref="System.IO.MemoryStream" />.
    ///     After disposal, you may re-use the MemoryStream by Getting the buffer - or by using the ToArray method.
    /// </summary>
    public class MemoryLoggerProvider: ILoggerProvider, IEquatable<ILoggerProvider>, IEquatable<MemoryLoggerProvider>
    {
        /// <summary>
        /// The stream is not owned: disposing the logger leaves it open and readable.
        /// </summary>
        public MemoryLoggerProvider(System.IO.MemoryStream memoryStream):this(DefaultStringFormatter.Instance, memoryStream)
        {
                    
        }
        
        public MemoryLoggerProvider(IFormatter<string> formatter, System.IO.MemoryStream memoryStream)
        {
            // A null stream is not checked here. It reaches the StreamWriter constructor in
            // MemoryLogger.Create, which throws ArgumentNullException.
            this.MemoryStream = memoryStream;
            this.Factory = new LoggerProviderFactory<string>(CreateNew, formatter);
        }

        private LoggerProviderFactory<string> Factory { get; }
        private System.IO.MemoryStream MemoryStream { get; }

        /// <summary>
        /// Returns the shared logger while it is alive. includeScope only matters on first
        /// creation.
        /// </summary>
        public IProvidedLogger CreateLogger(bool includeScope) => this.Factory.GetOrCreate(includeScope);  

        private IProvidedLogger CreateNew(IFormatter<string> formatter, bool includeScope)
            => MemoryLogger.Create(this.MemoryStream, includeScope, formatter);
        
        /// <summary>
        /// MemoryStream does not override Equals, so this compares stream references. Providers
        /// over the same stream are equal regardless of formatter.
        /// </summary>
        public bool Equals(MemoryLoggerProvider other) => other != null
                                                          && Equals(MemoryStream, other.MemoryStream);
           

        public bool Equals(ILoggerProvider other) => this.Equals(other as MemoryLoggerProvider); 
       
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((MemoryLoggerProvider)obj);
        }

        /// <summary>
        /// A null stream hashes to 0.
        /// </summary>
        public override int GetHashCode() => this.MemoryStream?.GetHashCode() ?? 0;
    }
}
