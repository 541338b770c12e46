/*
 * Declares the workbook contract. Parameterless GETs read the current workbook, its pages,
 * displays, sets and recorders, and none of them declares a fault. POSTs create items and load,
 * replace, save or start a workbook. The Create operations use the Wrapped style: arguments go in
 * a named object and the new item returns under a Result property. For example, CreatePage takes
 * {"title": "Laps"} and answers with the page under CreatePageResult. Declared faults vary by
 * operation: WorkbookServiceFault, InvalidArgumentFault, both, or none.
 */
using System.ServiceModel;
using CoreWCF.Web;

using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService("Workbook")]
    public interface IWorkbookService : IAutomationService
    {
        /// <summary>
        /// Takes only an ObjectId and declares just WorkbookServiceFault, not InvalidArgumentFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WorkbookServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void AssociateSetToWorkbook(ObjectId setId);

        /// <summary>
        /// Both strings go in one wrapped body, and the created display is returned under
        /// CreateDisplayResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WorkbookServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Wrapped,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Display CreateDisplay(string type, string name);

        [OperationContract]
        [FaultContract(typeof(WorkbookServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Wrapped,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Page CreatePage(string title);

        /// <summary>
        /// Follows the same pattern as CreatePage, returning the new set under CreateSetResult.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WorkbookServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Wrapped,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Set CreateSet(string name);

        /// <summary>
        /// Single-object GETs answer under GetActiveDisplayResult, GetActivePageResult and
        /// GetWorkbookResult respectively.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Display GetActiveDisplay();

        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Page GetActivePage();

        /// <summary>
        /// The array GETs take no arguments and are wrapped the same way, e.g. GetDisplays answers
        /// under GetDisplaysResult.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Display[] GetDisplays();

        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Page[] GetPages();

        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Recorder[] GetRecorders();

        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Set[] GetSets();

        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        Workbook GetWorkbook();

        /// <summary>
        /// LoadWorkbook and ReplaceWorkbook both take a file path in a wrapped body and declare
        /// both fault types.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WorkbookServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void LoadWorkbook(string filePath);

        /// <summary>
        /// Takes one bool in a wrapped body, {"skipPromptToSave": true}, and declares no faults.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void NewWorkbook(bool skipPromptToSave);

        [OperationContract]
        [FaultContract(typeof(WorkbookServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ReplaceWorkbook(string filePath);

        /// <summary>
        /// Declares only InvalidArgumentFault, so a failure other than a rejected argument has no
        /// typed fault on this contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void SaveWorkbook(string filePath);
    }
}
