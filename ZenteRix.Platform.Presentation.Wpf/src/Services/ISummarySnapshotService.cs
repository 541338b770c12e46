using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Platform.Services
{
    /// <summary>
    /// Snapshots of summary displays to files.
    /// </summary>
    public interface ISummarySnapshotService
    {
        /// <summary>
        /// The display's snapshot file; null when the display is not a summary display.
        /// </summary>
        string GetSnapshotFilename(IDisplayViewModel display);

        bool SetSnapshotFilename(IDisplayViewModel display, string filePath);

        /// <summary>
        /// Writes the display's snapshot; false when the display is not a summary display.
        /// </summary>
        bool SnapShot(IDisplayViewModel display);
    }
}
