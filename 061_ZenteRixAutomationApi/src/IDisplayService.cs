/*
 * Declares the Display automation contract as a CoreWCF service whose operations are exposed over
 * HTTP with JSON. Reads use WebGet and changes use WebInvoke with POST. Every operation addresses
 * a display by an ObjectId. A parameter on a display is named either by a string
 * parameterIdentifier or by an ObjectId parameterInstanceIdentifier, depending on the operation.
 * Each FaultContract lists the typed faults a client may receive for that call.
 * DisplayServiceFault is the shared one, and InvalidArgumentFault or an operation-specific fault
 * is added where declared.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using CoreWCF.Web;

namespace ZenteRix.Automation.Api
{
    /// <summary>
    /// Carries the AutomationService name "Display" next to ServiceContract and inherits
    /// IAutomationService, the same pattern the other contracts in this namespace follow.
    /// </summary>
    [AutomationService("Display")]
    [ServiceContract]
    public interface IDisplayService : IAutomationService
    {
        /// <summary>
        /// Bound to HTTP GET with no UriTemplate, so displayId and parameterIdentifier are read
        /// from the query string. With the Wrapped body style, the returned DisplayParameter
        /// arrives inside a JSON object keyed by the operation name plus Result, for example
        /// AddDisplayParameterResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [FaultContract(typeof(AddDisplayParameterFailedFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        DisplayParameter AddDisplayParameter(ObjectId displayId, string parameterIdentifier);

        /// <summary>
        /// POST with WrappedRequest: the JSON body is one object whose members are named displayId
        /// and setId, and the void result sends back no body.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AssociateSetToDisplay(ObjectId displayId, ObjectId setId);

        /// <summary>
        /// No FaultContract is declared here, unlike every other operation in this contract, so no
        /// typed fault is part of this call's contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void CycleDisplayXAxisMapping(ObjectId displayId);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Display GetDisplay(ObjectId displayId);

        /// <summary>
        /// Looks a parameter up by its instance ObjectId, the same key RemoveDisplayParameterById
        /// takes. The string-keyed calls, such as GetDisplayParameterProperties, name the parameter
        /// by parameterIdentifier instead.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        DisplayParameter GetDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Property[] GetDisplayParameterProperties(ObjectId displayId, string parameterIdentifier);

        /// <summary>
        /// Reads one property of one parameter on a display. It is the read counterpart of
        /// SetDisplayParameterPropertyValue, which takes the same three keys plus a Value.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Value GetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        DisplayParameter[] GetDisplayParameters(ObjectId displayId);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Property[] GetDisplayProperties(ObjectId displayId);

        /// <summary>
        /// Display-level counterpart of GetDisplayParameterPropertyValue: it returns the same Value
        /// type, is keyed by displayId and propertyName only, and pairs with
        /// SetDisplayPropertyValue.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Value GetDisplayPropertyValue(ObjectId displayId, string propertyName);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        TimeBase GetDisplayTimeBase(ObjectId displayId);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveDisplay(ObjectId displayId);

        /// <summary>
        /// Removes by string parameterIdentifier and declares RemoveDisplayParameterFailedFault,
        /// which RemoveDisplayParameterById also declares. Only this string-keyed form adds
        /// InvalidArgumentFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [FaultContract(typeof(RemoveDisplayParameterFailedFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveDisplayParameter(ObjectId displayId, string parameterIdentifier);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(RemoveDisplayParameterFailedFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RenameDisplay(ObjectId displayId, string name);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetDisplayLockedToCurrentAssociation(ObjectId displayId, bool isLockedToCurrentAssociation);

        /// <summary>
        /// The POST body wraps four members: displayId, parameterIdentifier, propertyName and
        /// propertyValue. propertyValue is serialized in the same Value shape the matching getter
        /// returns.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName, Value propertyValue);

        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetDisplayPropertyValue(ObjectId displayId, string propertyName, Value propertyValue);

        /// <summary>
        /// Takes only displayId in its wrapped body and declares just DisplayServiceFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DisplayServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void TogglePause(ObjectId displayId);
    }
}
