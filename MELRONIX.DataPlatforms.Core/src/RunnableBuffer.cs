using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Unbounded first-in first-out buffer: items written before Run wait, and while it runs one
    /// worker hands them to the consumer one at a time. Stop ends the worker; items still held wait
    /// for the next Run.
    /// </summary>
    public class RunnableBuffer<T> : IRunnableBuffer<T>
    {
        private readonly ILogger logger;
        private readonly string name;
        private readonly BufferMetricUpdater metricUpdater;
        private readonly IBufferConsumer<T> consumer;
        private readonly Channel<T> channel = Channel.CreateUnbounded<T>(new UnboundedChannelOptions { SingleReader = true });
        private readonly object runLock = new();
        private CancellationTokenSource runCancellation;
        private Task worker;
        private int count;

        public RunnableBuffer(ILogger logger, string name, BufferMetricUpdater metricUpdater, IBufferConsumer<T> consumer)
        {
            this.logger = logger;
            this.name = name;
            this.metricUpdater = metricUpdater;
            this.consumer = consumer;
        }

        public string Name => name;

        public int Count => Volatile.Read(ref count);

        public bool IsEmpty => Count == 0;

        public bool IsRunning { get; private set; }

        public virtual void Write(T item)
        {
            Interlocked.Increment(ref count);
            metricUpdater?.Increment();
            channel.Writer.TryWrite(item);
        }

        public void Run()
        {
            lock (runLock)
            {
                if (IsRunning)
                {
                    return;
                }

                runCancellation = new CancellationTokenSource();
                var token = runCancellation.Token;
                worker = Task.Run(() => ConsumeLoop(token));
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

                runCancellation.Cancel();
                IsRunning = false;
            }
        }

        private async Task ConsumeLoop(CancellationToken token)
        {
            try
            {
                while (await channel.Reader.WaitToReadAsync(token))
                {
                    while (!token.IsCancellationRequested && channel.Reader.TryRead(out var item))
                    {
                        Interlocked.Decrement(ref count);
                        metricUpdater?.Decrement();
                        try
                        {
                            await consumer.Consume(item);
                        }
                        catch (Exception ex)
                        {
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
