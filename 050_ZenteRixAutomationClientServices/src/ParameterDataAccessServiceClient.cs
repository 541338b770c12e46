/*
 * Reads parameter samples and statistics from a session for COM and .NET callers. Each call is
 * forwarded to AutomationService, which is inherited from the base class with
 * IParameterDataAccessService as the contract. Nearly every operation comes as a pair. The plain
 * method takes long times and counts and passes them through. Its Vba twin takes int or double,
 * which VBA callers can supply, and converts them before calling the same service method. Doubles
 * are converted with a C# cast, which drops any fractional part instead of rounding.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="ParameterDataAccessServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IParameterDataAccessServiceClient))]
    [ProgId("ATLAS10.ParameterDataAccessServiceClient")]
    [Guid("C7A236DD-2519-4524-91A4-8AC2E07FCDB9")]
    public sealed class ParameterDataAccessServiceClient : AutomationServiceClientNoCallbackBase<ParameterDataAccessServiceClient, IParameterDataAccessService>, IParameterDataAccessServiceClient
    {
        /// <summary>
        /// sampleMode and interpolate pass through untouched, so how they shape the returned
        /// ParameterValues is decided by the service.
        /// </summary>
        public ParameterValues GetNextData(SessionId sessionId, string parameterIdentifier, long numberOfSamples, SampleMode sampleMode, bool interpolate)
        {
            return AutomationService.GetNextData(sessionId, parameterIdentifier, numberOfSamples, sampleMode, interpolate);
        }
        /// <summary>
        /// The int count widens to long implicitly, so every int value reaches the service exactly.
        /// </summary>
        public ParameterValues GetNextDataVba(SessionId sessionId, string parameterIdentifier, int numberOfSamples, SampleMode sampleMode, bool interpolate)
        {
            return AutomationService.GetNextData(sessionId, parameterIdentifier, numberOfSamples, sampleMode, interpolate);
        }
        public ParameterValues GetNextSamples(SessionId sessionId, string parameterIdentifier, long numberOfSamples)
        {
            return AutomationService.GetNextSamples(sessionId, parameterIdentifier, numberOfSamples);
        }
        public ParameterValues GetNextSamplesVba(SessionId sessionId, string parameterIdentifier, int numberOfSamples)
        {
            return AutomationService.GetNextSamples(sessionId, parameterIdentifier, numberOfSamples);
        }
        public ParameterValues GetNextSamplesToTime(SessionId sessionId, string parameterIdentifier, long endTime)
        {
            return AutomationService.GetNextSamplesToTime(sessionId, parameterIdentifier, endTime);
        }
        /// <summary>
        /// The cast truncates toward zero: an endTime of 1500.9 becomes 1500, and -2.5 becomes -2.
        /// </summary>
        public ParameterValues GetNextSamplesToTimeVba(SessionId sessionId, string parameterIdentifier, double endTime)
        {
            return AutomationService.GetNextSamplesToTime(sessionId, parameterIdentifier, (long)endTime);
        }
        public StatisticsData GetDataStatistics(SessionId sessionId, string parameterIdentifier, long startTime, long duration, StatisticOption statisticOptions)
        {
            return AutomationService.GetDataStatistics(sessionId, parameterIdentifier, startTime, duration, statisticOptions);
        }
        /// <summary>
        /// startTime and duration are truncated separately, so 10.7 and 5.7 arrive as 10 and 5.
        /// </summary>
        public StatisticsData GetDataStatisticsVba(SessionId sessionId, string parameterIdentifier, double startTime, double duration, StatisticOption statisticOptions)
        {
            return AutomationService.GetDataStatistics(sessionId, parameterIdentifier, (long)startTime, (long)duration, statisticOptions);
        }
        public void Goto(SessionId sessionId, string parameterIdentifier, long time)
        {
            AutomationService.Goto(sessionId, parameterIdentifier, time);
        }
        /// <summary>
        /// A time of 99.99 is sent as 99, not 100, because the cast truncates.
        /// </summary>
        public void GotoVba(SessionId sessionId, string parameterIdentifier, double time)
        {
            AutomationService.Goto(sessionId, parameterIdentifier, (long)time);
        }
        public ParameterValues GetPreviousSamples(SessionId sessionId,  string parameterIdentifier, long numberOfSamples)
        {
            return AutomationService.GetPreviousSamples(sessionId, parameterIdentifier, numberOfSamples);
        }
        public ParameterValues GetPreviousSamplesVba(SessionId sessionId, string parameterIdentifier, int numberOfSamples)
        {
            return AutomationService.GetPreviousSamples(sessionId, parameterIdentifier, numberOfSamples);
        }
        /// <summary>
        /// Takes the same arguments as GetDataStatistics but calls the service's weighted variant.
        /// </summary>
        public StatisticsData GetWeightedDataStatistics(SessionId sessionId, string parameterIdentifier, long startTime, long duration, StatisticOption statisticOptions)
        {
            return AutomationService.GetWeightedDataStatistics(sessionId, parameterIdentifier, startTime, duration, statisticOptions);
        }
        public StatisticsData GetWeightedDataStatisticsVba(SessionId sessionId, string parameterIdentifier, double startTime, double duration, StatisticOption statisticOptions)
        {
            return AutomationService.GetWeightedDataStatistics(sessionId, parameterIdentifier, (long)startTime, (long)duration, statisticOptions);
        }
        public void SetSampleIncrement(SessionId sessionId, string parameterIdentifier, long sampleIncrement)
        {
            AutomationService.SetSampleIncrement(sessionId, parameterIdentifier, sampleIncrement);
        }
        /// <summary>
        /// An increment below 1.0, for example 0.9, truncates to 0 before it reaches the service.
        /// </summary>
        public void SetSampleIncrementVba(SessionId sessionId, string parameterIdentifier, double sampleIncrement)
        {
            AutomationService.SetSampleIncrement(sessionId, parameterIdentifier, (long)sampleIncrement);
        }
        public long GetSamplesCountEstimate(SessionId sessionId, string parameterIdentifier, long startTime, long endTime)
        {
            return AutomationService.GetSamplesCountEstimate(sessionId, parameterIdentifier, startTime, endTime);
        }
        /// <summary>
        /// Times are truncated to long on the way in, and the long estimate is narrowed to int on
        /// the way out, so an estimate above int.MaxValue does not come back intact.
        /// </summary>
        public int GetSamplesCountEstimateVba(SessionId sessionId, string parameterIdentifier, double startTime, double endTime)
        {
            return (int)AutomationService.GetSamplesCountEstimate(sessionId, parameterIdentifier, (long)startTime, (long)endTime);
        }
    }
}
