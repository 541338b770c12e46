using System.ServiceModel;

namespace ZenteRix.Diagnostics;

/// <summary>
/// Connects to the watchdog host's listener endpoint when created and throws
/// ConnectionFailedException when no host answers on the port. Callbacks run off the UI context,
/// like those of WatchdogCallbackServiceBase.
/// </summary>
[CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
public sealed class WatchdogListener : IWatchdogListener, IWatchdogListenerCallbackService
{
    IWatchdogListenerService service;

    /// <summary>
    /// Connects in the constructor, so every instance that is created starts with a live service.
    /// </summary>
    public WatchdogListener(int netTcpPort)
    {
        service = Watchdog.ConnectToWatchdogServer(netTcpPort, this);
        if (service == null)
        {
            throw new ConnectionFailedException($"No watchdog is listening on port {netTcpPort}");
        }
    }

    public event EventHandler<OtherProcessState> OtherProcessStateChanged;

    public void Dispose()
    {
        // Exchange lets only one of several concurrent Dispose calls take the non-null service and
        // disconnect it; later calls find null and do nothing.
        var connected = Interlocked.Exchange(ref service, null);
        if (connected != null)
        {
            Watchdog.DisconnectFromWatchdogServer(connected);
        }
    }

    public void GcCollectOtherProcess()
    {
        Service.GcCollectOtherProcess();
    }

    public OtherProcessState GetOtherProcessState()
    {
        return Service.GetOtherProcessState();
    }

    public void KillOtherProcess()
    {
        Service.KillOtherProcess();
    }

    public void KillWatchdogProcess()
    {
        Service.KillWatchdogProcess();
    }

    /// <summary>
    /// Called by the watchdog host through the callback contract; with ConcurrencyMode.Multiple it
    /// can run on any thread, concurrently with other calls.
    /// </summary>
    public void OnOtherProcessStateChanged(OtherProcessState state)
    {
        OtherProcessStateChanged?.Invoke(this, state);
    }

    public void RestartOtherProcess()
    {
        Service.RestartOtherProcess();
    }

    public void SaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite)
    {
        Service.SaveReport(reportZipPath, includeCrashDump, forceOverwrite);
    }

    /// <summary>
    /// After Dispose every service call throws ObjectDisposedException rather than reaching a
    /// disconnected service.
    /// </summary>
    IWatchdogListenerService Service => service ?? throw new ObjectDisposedException(nameof(WatchdogListener));
}
