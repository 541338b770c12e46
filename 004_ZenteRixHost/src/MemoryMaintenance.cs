/*
 * A timer-driven job that, on each tick, forces a full blocking garbage collection with large
 * object heap compaction through IGarbageCollector. The interval comes from the container
 * registration and is passed as both timing arguments of the timer base, with no execution
 * context.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Work;

namespace ZenteRix.Host
{
    internal class MemoryMaintenance : TimerUpdateableBase
    {
        private readonly IGarbageCollector garbageCollector;

        public MemoryMaintenance(
            IComponentResolver componentResolver,
            IGarbageCollector garbageCollector,
            TimeSpan interval)
            : base(
                componentResolver,
                interval,
                interval,
                TimerExecutionContext.NoContext,
                nameof(MemoryMaintenance))
        {
            this.garbageCollector = garbageCollector;
        }

        protected override void OnTimer()
        {
            garbageCollector.ForceFullCollectAndLargeObjectHeapCompaction();
        }
    }
}
