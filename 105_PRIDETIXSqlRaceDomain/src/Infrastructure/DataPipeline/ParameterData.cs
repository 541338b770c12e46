using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;
using StepDirection = PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators.StepDirection;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// One read request of a parameter's data as it goes through a pipeline: what is asked for
    /// (time range, direction, number of samples), how raw values become parameter values (bit
    /// mask, conversion, offset), and the samples the source stages collect.
    /// </summary>
    internal sealed class ParameterData : IParameterData
    {
        private const int DefaultSampleCapacity = 1024;

        public ParameterData(string identifier, List<ICacheChannel> channels, ConversionBase conversionFunction, BitMasker bitMasker, uint errorMask, double parameterOffset,
            RequestType requestType, long startTimestamp, long endTimestamp, int requestedNumberOfSamples, StepDirection stepDirection, bool limitByTimeRange)
        {
            Identifier = identifier;
            // A null channel list becomes an empty one, so Channels is never null.
            Channels = channels ?? new List<ICacheChannel>();
            ConversionFunction = conversionFunction;
            BitMasker = bitMasker;
            ErrorMask = errorMask;
            ParameterOffset = parameterOffset;
            RequestType = requestType;
            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
            // The positions are derived once here; setting StartTimestamp or EndTimestamp later
            // does not move them.
            StartPosition = PdaCurrentPosition.Create(startTimestamp);
            EndPosition = PdaCurrentPosition.Create(endTimestamp);
            RequestedNumberOfSamples = requestedNumberOfSamples;
            StepDirection = stepDirection;
            LimitByTimeRange = limitByTimeRange;
            // The increment is signed by direction; for example, 100 samples backward gives -100.
            SampleIncrement = PdaSampleIncrement.Create(stepDirection == StepDirection.Forward ? requestedNumberOfSamples : -requestedNumberOfSamples);
            RequestedNumberOfResampledSamples = requestedNumberOfSamples;
            MapperName = string.Empty;
            DistanceMapperParameter = string.Empty;
            MissingTimeranges = new List<TimeRange>();
            // A zero or negative sample count gives empty client arrays rather than throwing.
            ClientValues = new double[Math.Max(0, requestedNumberOfSamples)];
            ClientMinimumMaximumMeanValues = new MinimumMaximumMeanDouble[Math.Max(0, requestedNumberOfSamples)];
            // This has to run after RequestedNumberOfSamples is set, because the capacity depends
            // on it.
            ClearSourceSamples();
        }

        public BitMasker BitMasker { get; }

        public CalculationMode CalculationMode { get; set; }

        public List<ICacheChannel> Channels { get; }

        public double[] ClientFirstValues { get; set; }

        public double[] ClientMaximumValues { get; set; }

        public MinimumMaximumMeanDouble[] ClientMinimumMaximumMeanValues { get; }

        public double[] ClientMinimumValues { get; set; }

        public DataStatusType[] ClientStatuses { get; set; }

        public double[] ClientValues { get; }

        public double[] ClientMeanValues { get; set; }

        public ConversionBase ConversionFunction { get; }

        public string DistanceMapperParameter { get; set; }

        public PdaCurrentPosition EndPosition { get; }

        public long EndTimestamp { get; set; }

        public IFunctionExecutionToken FunctionExecutionToken { get; set; }

        public string Identifier { get; set; }

        public bool LimitByTimeRange { get; }

        public string MapperName { get; set; }

        public double ParameterOffset { get; set; }

        public long RequestedInterval { get; set; }

        public bool IsLiveSession { get; set; }

        public int RequestedNumberOfSamples { get; }

        public long[] RequestedSampleTimestamps { get; set; }

        public RequestType RequestType { get; }

        public PdaSampleIncrement SampleIncrement { get; }

        public ISampler Sampler { get; set; }

        public ISampleCollection SourceSamples { get; private set; }

        public PdaCurrentPosition StartPosition { get; }

        public long StartTimestamp { get; set; }

        public IParameterDataStatistics Statistics { get; set; }

        public StepDirection StepDirection { get; }

        public TimeRange? TimeRangeOfData { get; set; }

        public bool WeightStatistics { get; set; }

        public uint ErrorMask { get; }

        public bool IsInError { get; set; }

        public List<TimeRange> MissingTimeranges { get; set; }

        /// <summary>
        /// A sample request with a positive count asks for that many samples at most.
        /// </summary>
        public bool FixedNumberOfSamples => RequestedNumberOfSamples > 0;

        public int RequestedNumberOfResampledSamples { get; set; }

        public DataResultMode DataResultMode { get; set; }

        public StatisticOption StatisticOption { get; set; }

        public void AddSample(Sample sample)
        {
            SourceSamples.Add(sample);
        }

        public void AddSample(double value, long timestamp, DataStatusType status)
        {
            SourceSamples.Add(value, timestamp, status);
        }

        public void ClearSourceSamples()
        {
            // A positive count is used as the capacity, capped at 65536 (1024 * 64); anything else
            // gets 1024. For example, 100 gives 100, 1,000,000 gives 65536 and 0 gives 1024.
            var capacity = FixedNumberOfSamples ? Math.Min(RequestedNumberOfSamples, DefaultSampleCapacity * 64) : DefaultSampleCapacity;
            var values = new ParameterValues();
            values.AssignData(capacity, new double[capacity], new long[capacity], new DataStatusType[capacity]);
            // This replaces the collection; samples added before are dropped from SourceSamples.
            SourceSamples = new AdaptableSampleOutput(values);
        }

        /// <summary>
        /// The whole requested span, which a merge of fetched segments starts from.
        /// </summary>
        public long GetInitialTimespanForMerge()
        {
            // The absolute value keeps backward requests positive; for example, start 500 and end
            // 200 gives 300.
            return Math.Abs(EndTimestamp - StartTimestamp);
        }

        /// <summary>
        /// Sample requests with a count are satisfied once that many samples are collected; other
        /// requests read their whole time range.
        /// </summary>
        public bool SampleRequestSatisfied()
        {
            // Time and data requests are never satisfied early here.
            return RequestType == RequestType.Samples && FixedNumberOfSamples && SourceSamples.Count >= RequestedNumberOfSamples;
        }
    }
}
