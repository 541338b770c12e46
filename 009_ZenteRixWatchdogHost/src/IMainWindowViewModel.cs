/*
 * Declares the contract between a watchdog window and its view model. The view model exposes
 * flags, labels and commands for acting on a monitored process, including garbage collection,
 * kill, restart, ignore and saving a report. It calls back into the view it receives through
 * SetView to ask for a file path or a user confirmation.
 */
using ZenteRix.Diagnostics;
using ZenteRix.Diagnostics.Tracer;
using ZenteRix.WatchdogHost.Services;

namespace ZenteRix.WatchdogHost
{
    internal interface IMainWindowView
    {
        /// <summary>
        /// Takes a suggested file name and a filter string, and returns the chosen path as a
        /// string.
        /// </summary>
        string GetPath(string fileName, string filter);
        bool RequestUserConfirmation(string title, string message);
    }

    internal interface IMainWindowViewModel
    {
        bool AutoExit { get; set; }
        bool CanGcCollect { get; }
        bool CanIgnore { get; }
        bool CanKill { get; }
        bool CanRestart { get; }
        bool CanSaveReport { get; }
        string ErrorMessage { get; }
        Command GcCollectCommand { get; }
        string HostName { get; }
        Command IgnoreCommand { get; }
        string IgnoreText { get; }
        bool IsRedWarningVisible { get; }
        bool IsVisible { get; set; }
        bool IsYellowWarningVisible { get; }
        Command KillCommand { get; }
        string KillText { get; }
        OtherProcessState OtherProcessState { get; }
        Command RestartCommand { get; }
        string RestartText { get; }
        Command SaveReportCommand { get; }
        void OnGcCollectOtherProcess();
        void OnKillOtherProcess();
        void OnOtherProcessStateChanged(IOtherProcess processInfo);
        void OnRestartOtherProcess();
        /// <summary>
        /// There are two SaveReport overloads: this one takes only the crash-dump flag, while the
        /// next takes an explicit zip path and an overwrite flag, and returns a bool.
        /// </summary>
        void OnSaveReport(bool includeCrashDump);
        bool OnSaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite);
        void SetView(IMainWindowView view);
    }
}
