/*
 * Declares the COM-visible contract for reading a session parameter's data: plain and weighted
 * statistics over a start time and duration, stepping forward or back by sample count or to an end
 * time, estimating sample counts, seeking to a time and setting the sample increment. Every
 * operation comes as a pair. One form uses long times and counts. The other has a Vba suffix and
 * takes double times and int counts.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("0D6F9A88-A19D-4C0E-9A83-EA1F78879D4F")]
    public interface IParameterDataAccessServiceClient
    {
        /// <summary>
        /// ComVisible(false) hides this long-based member from COM, so COM clients reach the
        /// operation only through the Vba twin that follows, which takes double times in place of
        /// long.
        /// </summary>
        [ComVisible(false)]
        StatisticsData GetDataStatistics(SessionId sessionId, string parameterIdentifier, long startTime, long duration, StatisticOption statisticOptions);

        StatisticsData GetDataStatisticsVba(SessionId sessionId, string parameterIdentifier, double startTime, double duration, StatisticOption statisticOptions);

        [ComVisible(false)]
        ParameterValues GetNextData(SessionId sessionId, string parameterIdentifier, long numberOfSamples, SampleMode sampleMode, bool interpolate);

        /// <summary>
        /// In this COM-facing form the sample count narrows from long to int, which caps a single
        /// request at int.MaxValue, that is 2,147,483,647 samples.
        /// </summary>
        ParameterValues GetNextDataVba(SessionId sessionId, string parameterIdentifier, int numberOfSamples, SampleMode sampleMode, bool interpolate);

        [ComVisible(false)]
        ParameterValues GetNextSamples(SessionId sessionId, string parameterIdentifier, long numberOfSamples);

        ParameterValues GetNextSamplesVba(SessionId sessionId, string parameterIdentifier, int numberOfSamples);

        [ComVisible(false)]
        ParameterValues GetNextSamplesToTime(SessionId sessionId, string parameterIdentifier, long endTime);

        ParameterValues GetNextSamplesToTimeVba(SessionId sessionId, string parameterIdentifier, double endTime);

        [ComVisible(false)]
        ParameterValues GetPreviousSamples(SessionId sessionId, string parameterIdentifier, long numberOfSamples);

        ParameterValues GetPreviousSamplesVba(SessionId sessionId, string parameterIdentifier, int numberOfSamples);

        [ComVisible(false)]
        long GetSamplesCountEstimate(SessionId sessionId, string parameterIdentifier, long startTime, long endTime);

        /// <summary>
        /// Returns int where the hidden overload returns long, so COM clients receive the estimate
        /// in the narrower type.
        /// </summary>
        int GetSamplesCountEstimateVba(SessionId sessionId, string parameterIdentifier, double startTime, double endTime);

        [ComVisible(false)]
        StatisticsData GetWeightedDataStatistics(SessionId sessionId, string parameterIdentifier, long startTime, long duration, StatisticOption statisticOptions);

        StatisticsData GetWeightedDataStatisticsVba(SessionId sessionId, string parameterIdentifier, double startTime, double duration, StatisticOption statisticOptions);

        [ComVisible(false)]
        void Goto(SessionId sessionId, string parameterIdentifier, long time);

        void GotoVba(SessionId sessionId, string parameterIdentifier, double time);

        [ComVisible(false)]
        void SetSampleIncrement(SessionId sessionId, string parameterIdentifier, long sampleIncrement);

        void SetSampleIncrementVba(SessionId sessionId, string parameterIdentifier, double sampleIncrement);
    }
}
