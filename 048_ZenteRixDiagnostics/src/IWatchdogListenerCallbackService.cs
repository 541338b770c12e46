using System.ServiceModel;

namespace ZenteRix.Diagnostics;

/// <summary>
/// The watchdog host tells each started listener about every state change of the watched process.
/// </summary>
public interface IWatchdogListenerCallbackService
{
    [OperationContract(IsOneWay = true)]
    void OnOtherProcessStateChanged(OtherProcessState state);
}
