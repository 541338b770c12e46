/*
 * JSON POST operations at the Dialogs address that open property dialogs for a display or one of
 * its parameters, or open the session browser.
 */
using System.ServiceModel;
using CoreWCF.Web;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService(AutomationServices.DialogProviderServiceAddress)]
    public interface IDialogProviderService : IAutomationService
    {
        /// <summary>
        /// This is the only operation here that also declares InvalidArgumentFault, so an argument
        /// error can come back carrying the argument name and message. Its body names displayId and
        /// parameterIdentifier.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DialogProviderServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void OpenDisplayParameterProperties(ObjectId displayId, string parameterIdentifier);

        [OperationContract]
        [FaultContract(typeof(DialogProviderServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void OpenDisplayProperties(ObjectId displayId);

        /// <summary>
        /// Takes no parameters and declares no fault, so an empty wrapped body suffices and
        /// failures are untyped.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void OpenSessionBrowser();
    }
}
