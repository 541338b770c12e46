using System.ServiceModel;

namespace ZenteRix.Diagnostics;

/// <summary>
/// The watched process registers with the watchdog host through Connect and leaves through
/// Disconnect, passing the crash dump and exception when it goes down.
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IWatchdogCallbackService))]
public interface IWatchdogService
{
    [OperationContract]
    void Connect(int processId, string hostName, string logsDirectory, string recorderLogsDirectory, string crashReportDirectory, int crashReportLimit, string werDumpsDirectory);

    [OperationContract]
    void Disconnect(string crashDumpPath, string exceptionMessage);
}
