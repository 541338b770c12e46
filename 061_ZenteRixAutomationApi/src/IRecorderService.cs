/*
 * Declares the Recorder automation contract. GetRecorder reads a recorder by ObjectId over GET,
 * while StartRecorder and StopRecorder are POST calls that carry only recorderId in a wrapped JSON
 * body. All three declare RecorderServiceFault.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using CoreWCF.Web;

namespace ZenteRix.Automation.Api
{
    /// <summary>
    /// Carries the AutomationService name "Recorder" and inherits IAutomationService, matching the
    /// other contracts in this namespace.
    /// </summary>
    [AutomationService("Recorder")]
    [ServiceContract]
    public interface IRecorderService : IAutomationService
    {
        [OperationContract]
        [FaultContract(typeof(RecorderServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Recorder GetRecorder(ObjectId recorderId);

        [OperationContract]
        [FaultContract(typeof(RecorderServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void StartRecorder(ObjectId recorderId);

        [OperationContract]
        [FaultContract(typeof(RecorderServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void StopRecorder(ObjectId recorderId);
    }
}
