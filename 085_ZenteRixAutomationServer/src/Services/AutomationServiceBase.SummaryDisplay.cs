/*
 * Exposes snapshot calls for summary displays: reading and setting a display's snapshot file name
 * and taking a snapshot. Each call finds the display on the main thread and delegates to
 * summarySnapshotService. A null or false answer from that service is reported as an
 * InvalidDisplay sender fault.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Server.Services;

public partial class AutomationServiceBase
{
    public string GetSnapShotFilePath(ObjectId displayId)
    {
        return CallOnMainThread(() =>
        {
            IDisplayViewModel display = FindDisplay<DisplayServiceFault>(displayId);
            string? fileName = summarySnapshotService.GetSnapshotFilename(display);

            // A display that was found but has no snapshot file name is still reported as
            // InvalidDisplay.
            if (fileName == null)
            {
                throw FaultFactory.CreateSenderFault<SummaryDisplayServiceFault>(nameof(Properties.Resources.InvalidDisplay), nameof(ISummaryDisplayService.GetSnapShotFilePath));
            }

            return fileName;
        });
    }

    public void SetSnapShotFilePath(ObjectId displayId, string filePath)
    {
        CallOnMainThread(() =>
        {
            IDisplayViewModel display = FindDisplay<DisplayServiceFault>(displayId);

            // The path is passed through unchanged, and a false result is reported as
            // InvalidDisplay instead of a path error.
            if (!summarySnapshotService.SetSnapshotFilename(display, filePath))
            {
                throw FaultFactory.CreateSenderFault<SummaryDisplayServiceFault>(nameof(Properties.Resources.InvalidDisplay), nameof(ISummaryDisplayService.SetSnapShotFilePath));
            }
        });
    }

    public void SnapShot(ObjectId displayId)
    {
        CallOnMainThread(() =>
        {
            IDisplayViewModel display = FindDisplay<DisplayServiceFault>(displayId);

            // A snapshot the service reports as not taken becomes the same InvalidDisplay fault.
            if (!summarySnapshotService.SnapShot(display))
            {
                throw FaultFactory.CreateSenderFault<SummaryDisplayServiceFault>(nameof(Properties.Resources.InvalidDisplay), nameof(ISummaryDisplayService.SnapShot));
            }
        });
    }

    private void InitSummaryDisplayService(IComponentResolver componentResolver)
    {
    }
}
