/*
 * Manages snapshots of summary displays for COM and .NET callers. The file path is set and read
 * per display, and SnapShot is triggered per display. All three calls go straight to
 * AutomationService, which is inherited from the base class with ISummaryDisplayService as the
 * contract.
 */
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="SummaryDisplayServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISummaryDisplayServiceClient))]
    [ProgId("ATLAS10.SummaryDisplayServiceClient")]
    [Guid("1013ED96-A28C-4BE0-9F38-C405F44FEA86")]
    public sealed class SummaryDisplayServiceClient : AutomationServiceClientNoCallbackBase<SummaryDisplayServiceClient, ISummaryDisplayService>, ISummaryDisplayServiceClient
    {
        public string GetSnapShotFilePath(ObjectId displayId)
        {
            return AutomationService.GetSnapShotFilePath(displayId);
        }

        /// <summary>
        /// Stores the path for this display on the service side; GetSnapShotFilePath reads back
        /// what the service holds.
        /// </summary>
        public void SetSnapshotFilePath(ObjectId displayId, string filePath)
        {
           AutomationService.SetSnapShotFilePath(displayId, filePath);
        }

        /// <summary>
        /// Passes only the display id, so the output location is whatever path the service holds
        /// for that display.
        /// </summary>
        public void SnapShot(ObjectId displayId)
        {
            AutomationService.SnapShot(displayId);
        }
    }
}
