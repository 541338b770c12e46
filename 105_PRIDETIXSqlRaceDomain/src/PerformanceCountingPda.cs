using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A parameter data access that counts its reads in the session's data access counters and
    /// logs how long the data and sample reads take, when metrics are on.
    /// </summary>
    internal sealed class PerformanceCountingPda : ParameterDataAccess
    {
        private readonly PdaCounters pdaCounters;
        private readonly PdaExecutionTimingsCountersBase executionTimingsCounters;

        internal PerformanceCountingPda(ParameterBase parameter, ConversionBase conversion, ISourceDataContext sourceDataContext, PdaCounters pdaCounters,
            PdaExecutionTimingsCountersBase executionTimingsCounters, Session session, IParameterValueObjectPool parameterValueObjectPool, ISampleArrayFactory sampleArrayFactory)
            : base(parameter, conversion, sourceDataContext, session, parameterValueObjectPool, sampleArrayFactory)
        {
            this.pdaCounters = pdaCounters;
            this.executionTimingsCounters = executionTimingsCounters;
        }

        public override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false,
            ParameterValuesTemplate template = null)
        {
            // Counters go up before the read, so a read that throws is still counted. Its timing
            // is not logged, because LogDetails is never reached.
            pdaCounters.PdaGetNextDataCalls.Increment();
            pdaCounters.PdaGetNextDataRequested.IncrementBy(numberOfSamples);
            var startTime = executionTimingsCounters.NanoSeconds;
            var values = base.GetNextData(numberOfSamples, withSampleMode, linearInterpolation, template);
            executionTimingsCounters.LogDetails(startTime, numberOfSamples, TimingSource.GetNextData);
            return values;
        }

        public override ParameterValues GetNextSamples(int numberOfSamples, StepDirection direction = StepDirection.Forward, ParameterValuesTemplate template = null)
        {
            // Reverse reads are counted as previous-samples calls.
            if (direction == StepDirection.Forward)
            {
                pdaCounters.PdaGetNextSamplesCalls.Increment();
                pdaCounters.PdaGetNextSamplesRequested.IncrementBy(numberOfSamples);
            }
            else
            {
                pdaCounters.PdaGetPreviousSamplesCalls.Increment();
                pdaCounters.PdaGetPreviousSamplesRequested.IncrementBy(numberOfSamples);
            }

            var startTime = executionTimingsCounters.NanoSeconds;
            var values = base.GetNextSamples(numberOfSamples, direction, template);
            executionTimingsCounters.LogDetails(startTime, numberOfSamples, TimingSource.GetSamples);
            return values;
        }

        public override ParameterValues GetSamplesBetween(long startTimeStamp, long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap)
        {
            pdaCounters.PdaGetSamplesCalls.Increment();
            // The cap is counted as requested, not the number of samples returned, and it is also
            // the count logged with the timing.
            pdaCounters.PdaGetSamplesRequested.IncrementBy(sampleSizeCap);
            var startTime = executionTimingsCounters.NanoSeconds;
            var values = base.GetSamplesBetween(startTimeStamp, endTimeStamp, sampleSizeCap);
            executionTimingsCounters.LogDetails(startTime, sampleSizeCap, TimingSource.GetSamples);
            return values;
        }

        /// <summary>
        /// These overrides count calls only; they log no timings.
        /// </summary>
        public override long GetSamplesCount(long startTimeStamp, long endTimeStamp)
        {
            pdaCounters.PdaGetSamplesCountCalls.Increment();
            return base.GetSamplesCount(startTimeStamp, endTimeStamp);
        }

        public override long? GetEndTime()
        {
            pdaCounters.PdaGetEndTimeCalls.Increment();
            return base.GetEndTime();
        }

        public override IParameterDataStatistics GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            pdaCounters.PdaGetDataStatisticsCalls.Increment();
            return base.GetDataStatistics(startTimeStamp, duration, weightStatistics, statisticOption, statisticsResult);
        }

        public override IParameterDataStatistics GetLapStatistics(Lap lap, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            pdaCounters.PdaGetLapStatisticsCalls.Increment();
            // The base method goes through the overridden GetDataStatistics, so a lap statistics
            // call also bumps the data statistics counter.
            return base.GetLapStatistics(lap, weightStatistics, statisticOption, statisticsResult);
        }
    }
}
