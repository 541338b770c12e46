namespace ZenteRix.Diagnostics;

/// <summary>
/// A connection to a running watchdog host that reports the watched process's state changes and
/// passes commands on to the host; disposing it stops listening.
/// </summary>
public interface IWatchdogListener : IDisposable
{
    event EventHandler<OtherProcessState> OtherProcessStateChanged;

    void GcCollectOtherProcess();

    OtherProcessState GetOtherProcessState();

    void KillOtherProcess();

    void KillWatchdogProcess();

    void RestartOtherProcess();

    void SaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite);
}
