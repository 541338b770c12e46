/*
 * Wraps the .NET garbage collector behind IGarbageCollector, so that callers such as the timed
 * memory maintenance can request a full blocking collection that also compacts the large object
 * heap.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;

namespace ZenteRix.Host
{
    [ExcludeFromCodeCoverage]
    internal class GcAdapter : IGarbageCollector
    {
        public void ForceFullCollectAndLargeObjectHeapCompaction()
        {
            // The CompactOnce setting takes effect on the next blocking full collection and then
            // reverts, so it must be set before the Collect call below.
            ScheduleLargeObjectHeapForCompaction();
            Collect(2, GCCollectionMode.Forced, true);
        }

        public void Collect(
            int generation,
            GCCollectionMode mode,
            bool blocking)
        {
            GC.Collect(generation, mode, blocking);
        }

        public void ScheduleLargeObjectHeapForCompaction()
        {
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
        }
    }
}
