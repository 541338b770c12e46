/*
 * Performs snapshot operations for a display view model. A snapshot request is routed through the
 * data handler service, which returns the existing handler for the display or creates one.
 * Filename reads and writes go straight to the summary view model. Failures are logged and
 * reported as false or null rather than thrown.
 */
namespace ZenteRix.Plugins.SummaryDisplay.Services
{
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.SummaryDisplay.Interfaces;
    using ZenteRix.Platform.Services;
    using ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces;

    internal class SummarySnapshotService : ISummarySnapshotService
    {
        private readonly ISummaryDisplayDataHandlerService summaryDisplayDataHandlerService;

        private readonly ILogger logger;

        public SummarySnapshotService(ISummaryDisplayDataHandlerService summaryDisplayDataHandlerService, ILogger logger)
        {
            this.summaryDisplayDataHandlerService = summaryDisplayDataHandlerService;
            this.logger = logger;
        }

        public bool SnapShot(IDisplayViewModel displayViewModel)
        {
            // The null-conditional only covers a missing service. The service in this document
            // creates a handler when none exists and never returns null, so with it the false
            // branch is reached only when the service itself is null.
            ISummaryDisplayDataHandler summaryDisplayDataHandler = summaryDisplayDataHandlerService?.GetDataHandler(displayViewModel.Display);
            if (summaryDisplayDataHandler != null)
            {
                summaryDisplayDataHandler.RequestSnapshot();
                return true;
            }

            logger.Error("Failed to cast Display to SummaryViewModel for Snapshot.");
            return false;
        }

        public string GetSnapshotFilename(IDisplayViewModel displayViewModel)
        {
            // A view model that is not a summary view model gives null and an error log, not an
            // exception.
            if (displayViewModel is ISummaryDisplayViewModel summaryViewModel)
            {
                return summaryViewModel.SnapshotFilename;
            }
            else
            {
                logger.Error("Failed to cast Display to SummaryViewModel for Snapshot.");
                return null;
            }
        }

        public bool SetSnapshotFilename(IDisplayViewModel displayViewModel, string filename)
        {
            // The filename is stored on the view model only; nothing is written or checked here,
            // and true means only that the cast succeeded.
            if (displayViewModel is ISummaryDisplayViewModel summaryViewModel)
            {
                summaryViewModel.SnapshotFilename = filename;
                return true;
            }

            logger.Error("Failed to cast Display to SummaryViewModel for Snapshot.");
            return false;
        }
    }
}
