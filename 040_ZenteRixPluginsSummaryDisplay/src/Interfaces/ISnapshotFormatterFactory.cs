using ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters;

namespace ZenteRix.Plugins.SummaryDisplay.Interfaces {
    /// <summary>
    /// Defines an atlas common display snapshot formatter factory to create a common display snapshot formatter of the specified file type.
    /// </summary>
    internal interface ISnapshotFormatterFactory {
        /// <summary>
        /// Create a snapshot formatter from the specified settings.
        /// </summary>
        ISnapshotFormatter Create(SnapshotFormatterSettings settings);
    }
}
