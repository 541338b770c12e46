/*
 * Contract for forcing a full garbage collection with large object heap compaction.
 */
namespace ZenteRix.Host;

internal interface IGarbageCollector
{
    void ForceFullCollectAndLargeObjectHeapCompaction();
}
