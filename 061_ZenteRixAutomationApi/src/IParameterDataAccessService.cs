/*
 * Declares the ParameterDataAccess automation contract, which reads sample data and statistics for
 * one parameter within a session. Every operation takes a SessionId and a string
 * parameterIdentifier, and times, durations and counts are passed as long. Reads are GET calls
 * with query-string arguments. Goto and SetSampleIncrement are POST calls that take the same
 * session and parameter pair in a wrapped body. ParameterDataAccessServiceFault is the declared
 * fault on every operation except GetPreviousSamples, which declares none.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Api.Enums;
using CoreWCF.Web;

namespace ZenteRix.Automation.Api
{
    [AutomationService("ParameterDataAccess")]
    [ServiceContract]
    public interface IParameterDataAccessService : IAutomationService
    {
        /// <summary>
        /// Takes its window as startTime plus duration, whereas GetSamplesCountEstimate takes
        /// startTime and endTime. GetWeightedDataStatistics has the same signature and result type,
        /// and StatisticOption comes from the Enums namespace.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        StatisticsData GetDataStatistics(SessionId sessionId, string parameterIdentifier, long startTime, long duration, StatisticOption statisticOptions);

        /// <summary>
        /// Takes the same arguments as GetNextSamples plus a SampleMode and an interpolate flag,
        /// and returns the same ParameterValues type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        ParameterValues GetNextData(SessionId sessionId, string parameterIdentifier, long numberOfSamples, SampleMode sampleMode, bool interpolate);

        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        ParameterValues GetNextSamples(SessionId sessionId, string parameterIdentifier, long numberOfSamples);

        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        ParameterValues GetNextSamplesToTime(SessionId sessionId, string parameterIdentifier, long endTime);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        ParameterValues GetPreviousSamples(SessionId sessionId, string parameterIdentifier, long numberOfSamples);

        /// <summary>
        /// Uses WrappedRequest on a GET, so the long result is written as a bare JSON number rather
        /// than inside a GetSamplesCountEstimateResult object, as the other reads are.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        long GetSamplesCountEstimate(SessionId sessionId, string parameterIdentifier, long startTime, long endTime);

        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        StatisticsData GetWeightedDataStatistics(SessionId sessionId, string parameterIdentifier, long startTime, long duration, StatisticOption statisticOptions);

        /// <summary>
        /// Takes a single time value rather than a window, sent in the POST body with sessionId and
        /// parameterIdentifier.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void Goto(SessionId sessionId, string parameterIdentifier, long time);

        [OperationContract]
        [FaultContract(typeof(ParameterDataAccessServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetSampleIncrement(SessionId sessionId, string parameterIdentifier, long sampleIncrement);
    }
}
