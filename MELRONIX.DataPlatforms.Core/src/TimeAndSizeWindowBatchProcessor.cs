using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Collects items and commits them in batches, in the order added: a batch is committed as soon
    /// as it holds maxBatchSize items, and whatever has gathered is committed once every time
    /// window. Commits never overlap. When the token source is cancelled the rest is committed and
    /// the processor ends.
    /// </summary>
    public class TimeAndSizeWindowBatchProcessor<T>
    {
        private readonly Func<IReadOnlyList<T>, Task> commit;
        private readonly int maxBatchSize;
        private readonly TimeSpan timeWindow;
        private readonly List<T> items = new();
        private readonly object itemsLock = new();
        private readonly SemaphoreSlim batchFull = new(0);

        public TimeAndSizeWindowBatchProcessor(Func<IReadOnlyList<T>, Task> commit, CancellationTokenSource cancellationTokenSource,
            int maxBatchSize, int timeWindowSeconds)
        {
            this.commit = commit;
            this.maxBatchSize = maxBatchSize;
            timeWindow = TimeSpan.FromSeconds(timeWindowSeconds);
            Completion = Task.Run(() => ProcessLoop(cancellationTokenSource.Token));
        }

        /// <summary>
        /// Ends after the token source is cancelled and the last items are committed.
        /// </summary>
        public Task Completion { get; }

        public void Add(T item)
        {
            lock (itemsLock)
            {
                items.Add(item);
                if (items.Count == maxBatchSize)
                {
                    batchFull.Release();
                }
            }
        }

        private async Task ProcessLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await batchFull.WaitAsync(timeWindow, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                await Flush();
            }

            await Flush();
        }

        private async Task Flush()
        {
            while (true)
            {
                List<T> batch;
                lock (itemsLock)
                {
                    if (items.Count == 0)
                    {
                        return;
                    }

                    var size = Math.Min(items.Count, maxBatchSize);
                    batch = items.GetRange(0, size);
                    items.RemoveRange(0, size);
                }

                await commit(batch);
            }
        }
    }
}
