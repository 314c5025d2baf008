using System;

namespace BelvaZo
{
    /// <summary>
    /// An object shared by several holders; it is disposed when the last one releases it.
    /// </summary>
    public interface IReferenceCountable : IDisposable
    {
        object Lock { get; }

        ref int Count { get; }

        bool Disposed { get; }
    }
}
