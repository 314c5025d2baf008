/*
 * Pairs a reference count and a lock object with a cleanup action that runs on Dispose.
 */
using System;

namespace BelvaZo
{
    internal class ReferenceCounter : IReferenceCountable, IDisposable
    {
        /// <summary>
        /// Keeping the count in a one-element array lets Count return a ref to it, so Interlocked
        /// can update it in place.
        /// </summary>
        private readonly int[] count;
        public ReferenceCounter(Action disposeFunc)
        {
            DisposeFunc = disposeFunc ?? throw new ArgumentNullException(nameof(disposeFunc));
            count = new int[1];
            Lock = new object();
        }
        public object Lock { get; }

        public ref int Count => ref count[0];

        public bool Disposed { get; private set; }

        private Action DisposeFunc { get; }

        public void Dispose()
        {
            // Disposed is set before the action runs, so from then on TryShare, which checks it
            // under Lock, refuses new references.
            Disposed = true;
            DisposeFunc();
        }
    }
}
