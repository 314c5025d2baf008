using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using BelvaZo;

namespace DalneVel.Tools.Cassandra.Database
{
    /// <summary>
    /// A bounded queue implementation with an async consumer function.
    /// It consumes an item and returns a task, until the queue is flushed.
    /// When the task is finished, another task is started from the queue.
    /// </summary>
    /// <typeparam name="T">Queue item type.</typeparam>
    internal class AsyncBoundedQueue<T>
    {
        private ActionBlock<T> ActionBlock { get; }

        /// <summary>
        /// bufferSize caps items waiting in the block; maxConcurrentConsumers caps how many
        /// consumeFunc calls run at once.
        /// </summary>
        public AsyncBoundedQueue(int bufferSize, int maxConcurrentConsumers, Func<T, Task> consumeFunc)
        {
            // If bufferSize items are sitting in the queue, the next send will wait until one of them is consumed
            var options = new ExecutionDataflowBlockOptions
            {
                BoundedCapacity = bufferSize,
                MaxDegreeOfParallelism = maxConcurrentConsumers
            };

            ActionBlock = new ActionBlock<T>(consumeFunc, options);
        }

        // EnqueueAsync won't wait until the consumeFunc took this to process.
        // It only waits until this item is put into the queue (and this is dependent on the target buffer size).
        public Task<bool> EnqueueAsync(T item) =>
            DataflowBlock.SendAsync(ActionBlock, item);

        // This method acts as a barrier - first it flushes the queue, then it
        // waits until all pending consumeFunc()'s are complete.
        public Task FlushAsync()
        {
            // After Complete, further EnqueueAsync calls are declined, so a queue cannot be reused
            // once flushed.
            ActionBlock.Complete();
            return ActionBlock.Completion;
        }
    }
}
