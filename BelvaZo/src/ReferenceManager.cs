using System;
using System.Collections.Generic;

namespace BelvaZo
{
    /// <summary>
    /// Manages the references to a disposable object. Once the object is not referenced by anything, OnZeroReferences is called.
    /// </summary>
    internal class ReferenceManager
    {
        private readonly object referenceLock = new object();

        public ReferenceManager()
        {
            // Each share gets a fresh Guid. A reference is therefore counted once, however many
            // copies of its Guid exist.
            References = new HashSet<Guid>();
        }

        /// <summary>
        /// The counter, used to keep track of the references.
        /// </summary>
        private HashSet<Guid> References { get; }

        /// <summary>
        /// Triggered when the reference count reaches zero.
        /// </summary>
        public event Action OnZeroReferences;

        /// <summary>
        /// Increments the reference count by one.
        /// </summary>
        /// <returns>A unique identifier for the reference.</returns>
        public Guid Share()
        {
            lock (referenceLock)
            {
                var reference = Guid.NewGuid();
                References.Add(reference);

                return reference;
            }
        }

        /// <summary>
        /// Removes the reference and triggers OnZeroReferences if no references are left.
        /// </summary>
        public void Release(Guid reference)
        {
            lock (referenceLock)
            {
                References.Remove(reference);
                // The handler runs inside referenceLock. Other threads calling Share or Release
                // wait until it returns.
                if (References.Count == 0) OnZeroReferences?.Invoke();
            }
        }
    }
}
