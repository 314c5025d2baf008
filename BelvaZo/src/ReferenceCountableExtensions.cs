using System.Threading;

namespace BelvaZo
{
    internal static class ReferenceCountableExtensions
    {
        /// <summary>
        /// The Disposed check and the increment share obj.Lock. A share can then never slip in
        /// after the count has reached zero and disposal has begun.
        /// </summary>
        public static bool TryShare<T>(this T obj)
            where T : IReferenceCountable
        {
            lock (obj.Lock)
            {
                if (obj.Disposed) return false;
                Interlocked.Increment(ref obj.Count);
                return true;
            }
        }

        /// <summary>
        /// Takes the first reference on a newly created object and returns it. Initialize is not
        /// run again: the object's Create has already done that.
        /// </summary>
        public static T Init<T>(this T obj)
            where T : IReferenceCountable
        {
            lock (obj.Lock)
            {
                Interlocked.Increment(ref obj.Count);
                return obj;
            }
        }

        public static void Release<T>(this T obj)
            where T : IReferenceCountable
        {
            lock (obj.Lock)
            {
                if (Interlocked.Decrement(ref obj.Count) == 0)
                {
                    // Dispose runs while obj.Lock is held. A concurrent TryShare waits and then
                    // sees Disposed.
                    obj.Dispose();
                }
            }
        }
    }
}
