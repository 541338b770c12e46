using System.Collections.Generic;
using ZenteRix.Plugins.PCUDash.Models;

namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Supplies raw capture files grouped by simulator display name. IsBusy stays true while
    /// LoadFiles is running, so callers should not read collections until it turns false.
    /// </summary>
    public interface IPcuDashDataService
    {
        /// <summary>
        /// Refreshes the Raw files
        /// </summary>
        /// <param name="forceRefresh">Whether the files are to be forced to be refreshed</param>
        void RefreshRawFiles(bool forceRefresh);

        /// <summary>
        /// Returns the Raw File collection based on the selected PCU/Dash name
        /// </summary>
        /// <param name="displayName">The name of the sim</param>
        /// <returns>Collection of raw file data</returns>
        IList<RawFileData> GetRawFileCollectionByDisplayName(string displayName);

        /// <summary>
        /// Reads the available raw files from the applicable resource folder defined in the configuation service and populates the Raw file structure
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Arguments for Worker thread functionality</param>
        void LoadFiles(object sender, System.ComponentModel.DoWorkEventArgs e);

        /// <summary>
        /// The busy status. Whether the data is still being loaded
        /// </summary>
        bool IsBusy { get; }
    }
}
