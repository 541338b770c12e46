using System;
using System.Reactive.Concurrency;
using System.Threading;
using Xunit;
using ZenteRix.Api.Work;

namespace ZenteRix.Tests.ZenteRixApi
{
    public sealed class WorkQueueTests
    {
        [Fact]
        public void LongRunningProcessorRunsItsNextItemOnlyAfterItsWorkIsCompleted()
        {
            var queue = new WorkQueue(() => ImmediateScheduler.Instance);
            var processorId = Guid.NewGuid();
            var runs = 0;
            // The test waits on the semaphore, with timeouts, so it works whichever thread runs
            // the long-running work.
            var ran = new SemaphoreSlim(0);
            queue.AddLongRunningProcessor(processorId, _ =>
            {
                Interlocked.Increment(ref runs);
                ran.Release();
            });

            queue.Enqueue(processorId);
            // Two items are queued. Only one may run until the processor reports its work
            // completed.
            queue.Enqueue(processorId);
            queue.Process();
            Assert.True(ran.Wait(TimeSpan.FromSeconds(5)));
            queue.Process();
            // 200 ms without a release stands for "the second item has not started".
            Assert.False(ran.Wait(TimeSpan.FromMilliseconds(200)));
            Assert.Equal(1, runs);

            // Completion only frees the processor. A further Process call is needed to start the
            // next item.
            queue.LongRunningWorkCompleted(processorId);
            queue.Process();
            Assert.True(ran.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void RequeuedItemIsOfferedAgainOnTheNextProcessing()
        {
            var queue = new WorkQueue(() => ImmediateScheduler.Instance);
            var processorId = Guid.NewGuid();
            var offers = 0;
            var runs = 0;
            // Each Process call offers the item once. Offers 1 and 2 return Requeue and offer 3
            // returns Process, so one run follows three calls.
            queue.AddProcessor(processorId, _ => runs++, _ => ++offers < 3 ? ProcessorFilterResult.Requeue : ProcessorFilterResult.Process);

            queue.Enqueue(processorId);
            queue.Process();
            queue.Process();
            Assert.Equal(0, runs);
            queue.Process();

            Assert.Equal(3, offers);
            Assert.Equal(1, runs);
            // Once processed, the item has left the queue.
            Assert.Equal(0, queue.PendingWorkCount);
        }

        [Fact]
        public void ClearPendingDropsTheProcessorsOtherQueuedItems()
        {
            var queue = new WorkQueue(() => ImmediateScheduler.Instance);
            var processorId = Guid.NewGuid();
            var processed = 0;
            // Value 0 returns ClearPending. Neither 0 nor the items 1 and 2 queued behind it run.
            // Only 3, enqueued afterwards, is processed, giving a count of 1.
            queue.AddProcessor<int>(processorId, (_, value) => processed++,
                (_, value) => value == 0 ? ProcessorFilterResult.ClearPending : ProcessorFilterResult.Process);

            queue.Enqueue(processorId, 0);
            queue.Enqueue(processorId, 1);
            queue.Enqueue(processorId, 2);
            queue.Process();
            queue.Enqueue(processorId, 3);
            queue.Process();

            Assert.Equal(1, processed);
        }
    }
}
