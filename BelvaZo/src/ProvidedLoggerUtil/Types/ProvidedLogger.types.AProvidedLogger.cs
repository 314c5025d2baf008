using System;

namespace BelvaZo.ProvidedLoggerUtil.Types
{
    /// <summary>
    /// Base for all outputs. The reference counter is given DisposeInner, so teardown goes through
    /// the counter rather than Dispose directly.
    /// </summary>
    public abstract class AProvidedLogger: IProvidedLogger, IEquatable<IProvidedLogger>, IReferenceCountable, IDisposable
    {
        protected AProvidedLogger(bool includeScope)
        {
            this.IncludeScope = includeScope;
            this.ReferenceCounter = new ReferenceCounter(this.DisposeInner);
        }

        public bool IncludeScope { get; }

        public object Lock => this.ReferenceCounter.Lock;

        /// <summary>
        /// Returned by ref so Interlocked operations can act on the counter field itself.
        /// </summary>
        public ref int Count => ref this.ReferenceCounter.Count;

        public bool Disposed => this.ReferenceCounter.Disposed;

        private ReferenceCounter ReferenceCounter { get; }

        public abstract void Flush();
        public abstract void Initialize();
        public abstract void Write(LogEventInfo logEvent);
        public abstract bool Equals(IProvidedLogger other);
        protected abstract void DisposeInner();

        /// <summary>
        /// Flushes, then releases one reference, also when the flush fails. Callers sharing the
        /// same instance each trigger a flush on their own dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.Disposed)
                return;

            try
            {
                this.Flush();
            }
            finally
            {
                this.ReferenceCounter.Release();
            }
        }

        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            return obj is AProvidedLogger other && this.Equals((IProvidedLogger)other);
        }

        /// <summary>
        /// Hash uses IncludeScope only. Derived types that compare more fields may override it.
        /// </summary>
        public override int GetHashCode() => this.IncludeScope.GetHashCode();

        protected bool Equals(AProvidedLogger other) => this.IncludeScope == other.IncludeScope;
    }
}
