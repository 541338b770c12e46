/*
 * Declares the NumericDisplay automation contract. Its single GET operation returns the
 * NumericDisplayParameter array for the display named by displayId, wrapped in a JSON object, and
 * NumericDisplayServiceFault is its declared fault.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using CoreWCF.Web;

namespace ZenteRix.Automation.Api
{
    [AutomationService("NumericDisplay")]
    [ServiceContract]
    public interface INumericDisplayService : IAutomationService
    {
        [OperationContract]
        [FaultContract(typeof(NumericDisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        NumericDisplayParameter[] GetNumericDisplayParameters(ObjectId displayId);
    }
}
