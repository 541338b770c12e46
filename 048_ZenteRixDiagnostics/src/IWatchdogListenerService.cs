using System.ServiceModel;

namespace ZenteRix.Diagnostics;

/// <summary>
/// Lets another program follow and steer the watchdog host: a session started with StartListener
/// gets the state changes of the watched process until StopListener.
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IWatchdogListenerCallbackService))]
public interface IWatchdogListenerService
{
    [OperationContract]
    void GcCollectOtherProcess();

    [OperationContract]
    OtherProcessState GetOtherProcessState();

    [OperationContract]
    void KillOtherProcess();

    [OperationContract]
    void KillWatchdogProcess();

    [OperationContract]
    void RestartOtherProcess();

    [OperationContract]
    [FaultContract(typeof(WatchdogListenerFault))]
    void SaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite);

    [OperationContract]
    [FaultContract(typeof(WatchdogListenerFault))]
    void StartListener();

    [OperationContract]
    [FaultContract(typeof(WatchdogListenerFault))]
    void StopListener();
}
