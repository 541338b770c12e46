/*
 * JSON web surface of the application service, sharing the Application address with the duplex
 * contract that inherits it. GetVersion is a GET returning the bare string. Every other operation
 * is a POST whose WrappedRequest body names each parameter; for example, LoadFileSessions expects
 * an object with setId and filePaths properties, where filePaths is a JSON array of strings.
 */
using System.ServiceModel;
using CoreWCF.Web;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService(AutomationServices.ApplicationServiceAddress)]
    public interface IApplicationServiceWeb : IAutomationService
    {
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        string GetVersion();

        /// <summary>
        /// flag is a 64-bit integer whose meaning is not defined in this contract; it travels as a
        /// plain JSON number under the property name flag.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void LoadFileSessionEx(ObjectId setId, string filePath, long flag);

        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void LoadFileSessions(ObjectId setId, string[] filePaths);

        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void LoadServiceSession(ObjectId setId, ObjectId connectionId, ObjectId sessionId);

        /// <summary>
        /// keys and connectionStrings arrive as two separate JSON arrays, named after the
        /// parameters, alongside setId.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void LoadSqlRaceSessions(ObjectId setId, string[] keys, string[] connectionStrings);

        /// <summary>
        /// Takes a SessionId rather than the ObjectId that the load operations use for their
        /// identifiers.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveSession(SessionId sessionId);

        /// <summary>
        /// Unlike its neighbours, this operation declares no ApplicationServiceFault, so failures
        /// surface as untyped faults; the body is an object with a single autoFit boolean.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCompareAutoFitLaps(bool autoFit);

        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCompareAutoFitLimit(double autoFitLimit);
    }
}
