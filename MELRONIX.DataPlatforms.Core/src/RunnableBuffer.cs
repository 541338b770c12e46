using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// First-in first-out buffer: items written before Run wait, and while it runs one worker hands
    /// them to the consumer one at a time. Stop ends the worker and keeps the items still held for
    /// the next Run; Cancel also drops them.
    /// </summary>
    public class RunnableBuffer<T> : IRunnableBuffer<T>
    {
        private readonly ILogger logger;
        private readonly string name;
        private readonly IBufferMetricUpdater metricUpdater;
        private readonly Channel<T> channel;
        private readonly object runLock = new();
        private IBufferConsumer<T> consumer;
        private CancellationTokenSource runCancellation;
        /// <summary>
        /// Items written and not yet taken. It is raised before the channel write, so a writer
        /// waiting on a full bounded channel is already counted.
        /// </summary>
        private long count;

        public RunnableBuffer(ILogger logger, string name, IBufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer)
            : this(logger, name, metricUpdater, consumer, 0)
        {
        }

        /// <summary>
        /// A positive capacity bounds the buffer: a write to a full buffer waits for room.
        /// </summary>
        protected RunnableBuffer(ILogger logger, string name, IBufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer, int capacity)
        {
            this.logger = logger;
            this.name = name;
            this.metricUpdater = metricUpdater;
            this.consumer = consumer;
            // SingleReader matches the one consume loop that Run starts.
            channel = capacity > 0
                ? Channel.CreateBounded<T>(new BoundedChannelOptions(capacity) { SingleReader = true, FullMode = BoundedChannelFullMode.Wait })
                : Channel.CreateUnbounded<T>(new UnboundedChannelOptions { SingleReader = true });
        }

        public event EventHandler<T> ItemReady;

        public string Name => name;

        public long Count => Interlocked.Read(ref count);

        public bool IsEmpty => Count == 0;

        public bool IsRunning { get; private set; }

        public void SetConsumer(IBufferConsumer<T> consumer)
        {
            this.consumer = consumer;
        }

        public virtual void Write(T item)
        {
            Interlocked.Increment(ref count);
            metricUpdater?.Increment();
            // TryWrite always succeeds on the unbounded channel. On a full bounded one, the
            // fallback blocks the calling thread until the consumer makes room.
            if (!channel.Writer.TryWrite(item))
            {
                channel.Writer.WriteAsync(item).AsTask().GetAwaiter().GetResult();
            }
        }

        public void Run()
        {
            lock (runLock)
            {
                // A repeated Run does nothing. The lock keeps two concurrent calls from starting
                // two loops.
                if (IsRunning)
                {
                    return;
                }

                runCancellation = new CancellationTokenSource();
                var token = runCancellation.Token;
                _ = Task.Run(() => ConsumeLoop(token));
                IsRunning = true;
            }
        }

        public void Stop()
        {
            lock (runLock)
            {
                if (!IsRunning)
                {
                    return;
                }

                // Ends the loop's wait and its inner loop. A Consume already under way is not
                // given the token and runs to its end. Items still in the channel stay there and
                // in Count.
                runCancellation.Cancel();
                IsRunning = false;
            }
        }

        public void Cancel()
        {
            Stop();
            // Drains after Stop so the loop no longer reads. Each dropped item comes off Count and
            // the metric.
            while (channel.Reader.TryRead(out _))
            {
                Interlocked.Decrement(ref count);
                metricUpdater?.Decrement();
            }
        }

        private async Task ConsumeLoop(CancellationToken token)
        {
            try
            {
                while (await channel.Reader.WaitToReadAsync(token))
                {
                    // The token is checked before each read, so Stop leaves unread items in the
                    // channel rather than consuming them.
                    while (!token.IsCancellationRequested && channel.Reader.TryRead(out var item))
                    {
                        // Count drops when the item is taken, before it is consumed.
                        Interlocked.Decrement(ref count);
                        metricUpdater?.Decrement();
                        // Fires for every item, even when no consumer is set.
                        ItemReady?.Invoke(this, item);
                        if (consumer == null)
                        {
                            continue;
                        }

                        try
                        {
                            await consumer.Consume(item);
                        }
                        catch (Exception ex)
                        {
                            // A failed consume is logged, and the loop goes on to the next item.
                            logger.Error($"Buffer {name} failed to consume an item due to {ex}");
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Stop was called.
            }
        }
    }
}
