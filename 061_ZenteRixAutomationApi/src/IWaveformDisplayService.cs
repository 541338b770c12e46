/*
 * Declares a single GET that lists the parameters of one waveform display, identified by ObjectId,
 * and may raise WaveformDisplayServiceFault.
 */
using System.ServiceModel;
using CoreWCF.Web;

using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService("WaveformDisplay")]
    public interface IWaveformDisplayService : IAutomationService
    {
        /// <summary>
        /// The Wrapped style wraps both request and response, so the array comes back under
        /// GetWaveformDisplayParametersResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WaveformDisplayServiceFault))]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.Wrapped,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        WaveformDisplayParameter[] GetWaveformDisplayParameters(ObjectId displayId);
    }
}
