using System.ServiceModel;

namespace ZenteRix.Diagnostics;

/// <summary>
/// Calls from the watchdog host into the watched process: Ping returns only once the process has
/// proved it still responds.
/// </summary>
public interface IWatchdogCallbackService
{
    [OperationContract]
    void GcCollect(int generation, GcCollectMode mode, bool blocking, bool compacting);

    [OperationContract]
    void Ping();
}
