/*
 * Exposes the numeric-display query to COM and .NET callers. The single method forwards the
 * display ObjectId to AutomationService, which is inherited from the base class with
 * INumericDisplayService as the contract, and returns that array unchanged.
 */
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="NumericDisplayServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(INumericDisplayServiceClient))]
    [ProgId("ATLAS10.NumericDisplayServiceClient")]
    [Guid("F8BEDAA8-6CFF-4813-928D-A086D3D1852D")]
    public sealed class NumericDisplayServiceClient : AutomationServiceClientNoCallbackBase<NumericDisplayServiceClient, INumericDisplayService>, INumericDisplayServiceClient
    {
        /// <summary>
        /// Returns NumericDisplayParameter entries rather than the general DisplayParameter type
        /// that DisplayServiceClient.GetDisplayParameters returns for the same id.
        /// </summary>
        public NumericDisplayParameter[] GetNumericDisplayParameters(ObjectId displayId)
        {
            return AutomationService.GetNumericDisplayParameters(displayId);
        }
    }
}
