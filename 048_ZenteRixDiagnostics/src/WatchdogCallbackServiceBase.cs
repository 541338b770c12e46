/*
 * Base for the callback object the watchdog host calls into: Ping forwards to the derived class's
 * responsiveness check, and GcCollect runs a garbage collection on request. The attribute lets
 * callbacks run concurrently, outside any synchronization context.
 */
using System.ServiceModel;
using GCSettings = System.Runtime.GCSettings;

namespace ZenteRix.Diagnostics;

[CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
public abstract class WatchdogCallbackServiceBase : IWatchdogCallbackService
{
    public abstract void CheckIfStillResponsive();

    public void GcCollect(int generation, GcCollectMode mode, bool blocking, bool compacting)
    {
        if (compacting)
        {
            // CompactOnce makes the next blocking full collection compact the large object heap,
            // after which the setting returns to default.
            GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
        }

        GC.Collect(generation, (GCCollectionMode)mode, blocking, compacting);
    }

    public void Ping()
    {
        CheckIfStillResponsive();
    }
}
