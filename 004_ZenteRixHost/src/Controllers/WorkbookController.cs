/*
 * Loads workbooks by file name or from a command-line argument and keeps the recent-workbooks list
 * up to date. The constructor subscribes to MainWindowVisible, so the command-line workbook is
 * loaded when that signal arrives. LoadWorkbook checks the name and location, appends
 * AddToRecentWorkbooks to the caller's callback, unloads all sessions and hands the combined
 * callback to LoadAsync. AddToRecentWorkbooks records the workbook through the recent workbook
 * controller, calls BuildRecentWorkbooks and sends RecentWorkbooksChanged.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;
using ZenteRix.Host.Signals;

namespace ZenteRix.Host.Controllers;

internal sealed partial class WorkbookController : IWorkbookController
{
    private readonly IMenuRegistry menuRegistry;
    private readonly IRecentWorkbookController recentWorkbookController;
    private readonly ISessionService sessionService;
    private readonly ISignalBus signalBus;
    private readonly ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider;
    private readonly IWorkbookService workbookService;

    public WorkbookController(ISignalBus signalBus, IMenuRegistry menuRegistry, ISessionService sessionService,
        IWorkbookService workbookService, IRecentWorkbookController recentWorkbookController, ISystemEnvironmentInfoProvider systemEnvironmentInfoProvider)
    {
        this.signalBus = signalBus;
        this.menuRegistry = menuRegistry;
        this.sessionService = sessionService;
        this.workbookService = workbookService;
        this.recentWorkbookController = recentWorkbookController;
        this.systemEnvironmentInfoProvider = systemEnvironmentInfoProvider;

        SubscribeToSignals();
    }

    /// <summary>
    /// The result of AddRecentWorkbookToConfig is not checked, so BuildRecentWorkbooks and
    /// RecentWorkbooksChanged follow every non-null-controller call, including for an
    /// already-listed workbook.
    /// </summary>
    public void AddToRecentWorkbooks(Workbook workbook)
    {
        if (recentWorkbookController == null)
        {
            return;
        }

        recentWorkbookController.AddRecentWorkbookToConfig(workbook);

        BuildRecentWorkbooks();
        signalBus.Send(new RecentWorkbooksChanged());
    }

    /// <summary>
    /// Picks the first argument that contains the prefix anywhere and strips every occurrence of
    /// the prefix, using the rest as the file name. Returns false when no argument matches or
    /// LoadWorkbook refuses it.
    /// </summary>
    public bool LoadCommandLineWorkbook()
    {
        var commandLineWorkbooksFile = systemEnvironmentInfoProvider.CommandLineArgs
                                                                    .FirstOrDefault(x => x.Contains(Resources.CommandLineWorkbookPrefix));

        if (commandLineWorkbooksFile == null)
        {
            return false;
        }

        var workbookFile = commandLineWorkbooksFile.Replace(Resources.CommandLineWorkbookPrefix, string.Empty);

        return LoadWorkbook(workbookFile);
    }

    public bool LoadWorkbook(string fileName, Action<Workbook> completionCallback = null)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return false;
        }

        if (!workbookService.IsWorkbookLoadLocationValid(fileName))
        {
            return false;
        }

        if (completionCallback == null)
        {
            completionCallback = AddToRecentWorkbooks;
        }
        else
        {
            // Delegates combine in order, so the caller's callback runs before
            // AddToRecentWorkbooks.
            completionCallback += AddToRecentWorkbooks;
        }

        sessionService.UnloadAllSessions();

        workbookService.LoadAsync(fileName, completionCallback);

        // True means the asynchronous load was started, not that it finished.
        return true;
    }

    [DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx", CharSet = CharSet.Auto)]
    static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);

    private static string CompactPath(string longPathName, int wantedLength)
    {
        var compactName = new StringBuilder(wantedLength + 1);

        // The buffer size and cchMax are wantedLength + 1 because the Win32 count includes the
        // terminating null, which leaves wantedLength visible characters.
        PathCompactPathEx(compactName, longPathName, wantedLength + 1, 0);

        return compactName.ToString();
    }

    private void HandleMainWindowVisible(MainWindowVisible obj) => LoadCommandLineWorkbook();

    private void SubscribeToSignals() => signalBus.Subscribe<MainWindowVisible>(HandleMainWindowVisible);
}
