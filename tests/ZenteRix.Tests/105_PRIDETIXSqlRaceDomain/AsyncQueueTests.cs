using System;
using System.Threading;
using PRIDETIX.SqlRace.Domain.Infrastructure.Queues;
using PRIDETIX.SqlRace.Domain.Repositories;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// The background queue keeps running the actions queued after one that fails, and Flush waits
    /// for the action of the session that is running when it is called.
    /// </summary>
    public class AsyncQueueTests
    {
        [Fact]
        public void ActionsAfterAFailingOneStillRun()
        {
            var key = Guid.NewGuid();
            using var ran = new ManualResetEventSlim();
            using var queue = new AsyncQueue("test");
            queue.Start();

            queue.EnqueueItem(new BackgroundAction(() => throw new InvalidOperationException("failed"), BackgroundActionType.Channels, key));
            queue.EnqueueItem(new BackgroundAction(ran.Set, BackgroundActionType.Channels, key));

            Assert.True(ran.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void FlushWaitsForTheRunningActionOfTheSession()
        {
            var key = Guid.NewGuid();
            var finished = false;
            using var started = new ManualResetEventSlim();
            using var queue = new AsyncQueue("test");
            queue.Start();

            queue.EnqueueItem(new BackgroundAction(() => { started.Set(); Thread.Sleep(1500); Volatile.Write(ref finished, true); }, BackgroundActionType.Channels, key));
            Assert.True(started.Wait(TimeSpan.FromSeconds(10)));
            queue.Flush(key);

            Assert.True(Volatile.Read(ref finished));
        }
    }
}
