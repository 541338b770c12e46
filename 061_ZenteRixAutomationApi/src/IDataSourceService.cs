/*
 * JSON GET listing service connections at the DataSource address. WrappedResponse wraps the array
 * in an object under GetServiceConnectionsResult, and failures are declared as
 * ConnectionServiceFault rather than DataSourceServiceFault.
 */
using System.ServiceModel;
using CoreWCF.Web;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService(AutomationServices.DataSourceServiceAddress)]
    public interface IDataSourceService : IAutomationService
    {
        [OperationContract]
        [FaultContract(typeof(ConnectionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        ServiceConnection[] GetServiceConnections();
    }
}
