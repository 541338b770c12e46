/*
 * Declares the tracing service contract, reached as JSON over HTTP. Every void operation is a POST
 * and every operation returning a value is a GET, and each of the four Get...Report operations has
 * a Log counterpart taking the same arguments. Parameterless operations use the Bare body style,
 * except GetTracerSettings. Every operation with parameters uses WrappedRequest, even when there
 * is only one parameter, so the JSON body is always an object keyed by parameter name. Five
 * operations declare TracerServiceFault: the Remove, Reset and SetCategoryTracingEnabled calls
 * that target a named category or operation. Trace does not declare it.
 */
using System.ServiceModel;
using CoreWCF.Web;

using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService("Tracing")]
    public interface ITracerService : IAutomationService
    {
        /// <summary>
        /// A parameterless POST with a Bare body, paired with the two Enable operations below.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void DisableResourceUsageMonitoring();

        /// <summary>
        /// The wrapped body names both intervals, e.g. {"sampleRateInMs": 100,
        /// "summaryIntervalInMs": 1000}.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void EnableResourceUsageMonitoring(int sampleRateInMs, int summaryIntervalInMs);

        /// <summary>
        /// Parameterless counterpart of EnableResourceUsageMonitoring; the body is Bare because
        /// there is nothing to wrap.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void EnableResourceUsageMonitoringWithDefaults();

        /// <summary>
        /// The report comes back as a JSON string literal, not a structured object, so clients
        /// receive quoted text.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        string GetEventsReport();

        /// <summary>
        /// As a GET with no URI template, its arguments are read from the query string by name,
        /// e.g. GetOperationsReport?sortByIndex=0&amp;sortAscending=true.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        string GetOperationsReport(int sortByIndex, bool sortAscending);

        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        string GetResourceUsageReport();

        /// <summary>
        /// Takes its two flags from the query string in the same way, e.g.
        /// ?onlyActiveThreads=true&amp;combineAllThreads=false.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        string GetThreadsReport(bool onlyActiveThreads, bool combineAllThreads);

        /// <summary>
        /// The only operation here that returns an object; WrappedResponse nests the settings under
        /// a GetTracerSettingsResult property instead of returning them at the top level.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        TracerSettings GetTracerSettings();

        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void LogEvents();

        /// <summary>
        /// Takes the same sorting pair as GetOperationsReport, but in a wrapped POST body instead
        /// of a query string.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void LogOperations(int sortByIndex, bool sortAscending);

        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void LogResourceUsage();

        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void LogThreads(bool onlyActiveThreads, bool combineAllThreads);

        /// <summary>
        /// Parameterless and with no fault contract, unlike the category-scoped variant below.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void RemoveAllOperations();

        /// <summary>
        /// Even a single string is wrapped, so the body is {"categoryName": "X"} rather than a bare
        /// "X".
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(TracerServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void RemoveAllOperationsOfCategory(string categoryName);

        /// <summary>
        /// Needs both names to address one operation within a category.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(TracerServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void RemoveOperation(string categoryName, string operationName);

        /// <summary>
        /// A parameterless POST that mirrors RemoveAllOperations, without a fault contract.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ResetAllOperations();

        [OperationContract]
        [FaultContract(typeof(TracerServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ResetAllOperationsOfCategory(string categoryName);

        [OperationContract]
        [FaultContract(typeof(TracerServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ResetOperation(string categoryName, string operationName);

        /// <summary>
        /// Body example: {"categoryName": "X", "enabled": false}.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(TracerServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void SetCategoryTracingEnabled(string categoryName, bool enabled);

        /// <summary>
        /// Expects {"enabled": true}, not a bare true, because the request is wrapped.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void SetTracingEnabled(bool enabled);

        /// <summary>
        /// Takes a category name but declares no fault contract, unlike the other category-based
        /// operations.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void Trace(string categoryName, string text);
    }
}
