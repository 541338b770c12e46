/*
 * Declares the update-loop statistics contract: one GET that returns a statistics object, and
 * POSTs that act either on all updateables or on a single one chosen by its Guid instance id. Only
 * the per-instance operations declare UpdateLoopStatisticsServiceFault. For those operations the
 * id travels in a wrapped body such as {"instanceId": "<guid>"}.
 */
using System;
using System.ServiceModel;
using CoreWCF.Web;

using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    [AutomationService("UpdateLoopStatistics")]
    public interface IUpdateLoopStatisticsService : IAutomationService
    {
        /// <summary>
        /// WrappedResponse places the statistics under a GetResult property.
        /// </summary>
        [OperationContract]
        [WebGet(
            BodyStyle = WebMessageBodyStyle.WrappedResponse,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        UpdateLoopStatistics Get();

        /// <summary>
        /// PauseUpdateable, ResumeUpdateable, StepUpdateable and ResetUpdateable share this shape
        /// and differ only in the operation name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UpdateLoopStatisticsServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void PauseUpdateable(Guid instanceId);

        /// <summary>
        /// Reset and ResetAllUpdateables are separate parameterless calls with no declared fault;
        /// ResetUpdateable below targets a single instance.
        /// </summary>
        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void Reset();

        [OperationContract]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ResetAllUpdateables();

        [OperationContract]
        [FaultContract(typeof(UpdateLoopStatisticsServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ResetUpdateable(Guid instanceId);

        [OperationContract]
        [FaultContract(typeof(UpdateLoopStatisticsServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void ResumeUpdateable(Guid instanceId);

        [OperationContract]
        [FaultContract(typeof(UpdateLoopStatisticsServiceFault))]
        [WebInvoke(
            Method = "POST",
            BodyStyle = WebMessageBodyStyle.WrappedRequest,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        void StepUpdateable(Guid instanceId);
    }
}
