using System;
using System.Runtime.InteropServices;

using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// Summary display interface
    /// </summary>
    [ComVisible(true)]
    [Guid("D5B89A6A-A6A6-4C8D-A4B0-3BD6A80D2150")]
    public interface ISummaryDisplayServiceClient
    {
        /// <summary>
        /// Takes a snapshot of a given summarydisplay.
        /// </summary>
        /// <param name="displayId">Unique Identifier to identify the summarydisplay.</param>
        void SnapShot(ObjectId displayId);

        /// <summary>
        /// Gets the path used to store automated snapshots .
        /// </summary>
        /// <param name="displayId">Unique Identifier to identify the summarydisplay.</param>
        /// <returns>snapshot file path.</returns>       
        string GetSnapShotFilePath(ObjectId displayId);

        /// <summary>
        /// Sets the path used to store automated snapshots
        /// </summary>
        /// <param name="displayId">Unique Identifier to identify the summarydisplay.</param>
        /// <param name="filePath">Path to be set for automated snapshot</param>      
        void SetSnapshotFilePath(ObjectId displayId, string filePath);
    }
}
