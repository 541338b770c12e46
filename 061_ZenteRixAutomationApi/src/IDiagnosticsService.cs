/*
 * Profiling control over JSON at the Diagnostics address. One GET reads the profiling settings,
 * and parameterless POSTs start and stop memory and performance profiling or take a memory
 * snapshot. Each POST declares ProfilingFault, so failures of these actions reach clients as that
 * typed detail.
 */
using System.ServiceModel;
using CoreWCF.Web;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService(AutomationServices.DiagnosticsServiceAddress)]
    public interface IDiagnosticsService : IAutomationService
    {
        /// <summary>
        /// The wrapped response puts the settings under GetProfilingSettingsResult rather than as
        /// the bare body, unlike the POSTs. No fault contract is declared here, so failures are
        /// untyped.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        DiagnosticProfilingSettings GetProfilingSettings();

        /// <summary>
        /// Bare style with no parameters and a void result means both the request and response
        /// bodies are empty.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ProfilingFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        void StartMemoryProfiling();

        [OperationContract]
        [FaultContract(typeof(ProfilingFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        void StartPerformanceProfiling();

        [OperationContract]
        [FaultContract(typeof(ProfilingFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        void StopMemoryProfiling();

        [OperationContract]
        [FaultContract(typeof(ProfilingFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        void StopPerformanceProfiling();

        [OperationContract]
        [FaultContract(typeof(ProfilingFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        void TakeMemorySnapshot();
    }
}
