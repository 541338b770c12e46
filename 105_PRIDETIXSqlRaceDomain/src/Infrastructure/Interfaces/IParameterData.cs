using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Functions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using StepDirection = PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators.StepDirection;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Request state and working data that is passed through each stage of a processing pipeline.
    /// </summary>
    internal interface IParameterData
    {
        /// <summary>
        /// Bitmasker that classifies every sample
        /// </summary>
        BitMasker BitMasker { get; }
        /// <summary>
        /// Selects how values are calculated for the request.
        /// </summary>
        CalculationMode CalculationMode { get; set; }

        /// <summary>
        /// Channels associated with this parameter data
        /// </summary>
        List<ICacheChannel> Channels { get; }

        /// <summary>
        /// First value per channel, kept beside the min, max and mean results.
        /// </summary>
        double[] ClientFirstValues { get; set; }

        /// <summary>
        /// Maximum values of the signal. Can be set through the mapping functions
        /// </summary>
        double[] ClientMaximumValues { get; set; }

        /// <summary>
        /// Minimum, maximum and mean values of the signal. Used when requesting PresentationMinMaxMean as the SignalScalingType.
        /// </summary>
        MinimumMaximumMeanDouble[] ClientMinimumMaximumMeanValues { get; }

        /// <summary>
        /// Minimum values of the signal. Can be set through the mapping functions
        /// </summary>
        double[] ClientMinimumValues { get; set; }

        /// <summary>
        /// Statuses of the data for each channel within the source data
        /// </summary>
        DataStatusType[] ClientStatuses { get; set; }

        /// <summary>
        /// Values of the signal. Can be set through the mapping functions
        /// </summary>
        double[] ClientValues { get; }

        /// <summary>
        /// Mean values of the signal. Can be set through the mapping functions
        /// </summary>
        double[] ClientMeanValues { get; set; }


        /// <summary>
        /// Conversion function, if any
        /// </summary>
        ConversionBase ConversionFunction { get; }

        /// <summary>
        /// Parameter, if defined, used if the distance mapper is constructed on another data object
        /// </summary>
        string DistanceMapperParameter { get; }

        /// <summary>
        /// End timestamp range for the data source (could be duration or distance but it's up to the pipeline
        /// to interpret it correctly by reference to the mapping functions)
        /// </summary>
        PdaCurrentPosition EndPosition { get; }

        /// <summary>
        /// End timestamp for the data to extract or the distance end range
        /// </summary>
        long EndTimestamp { get; set; }

        /// <summary>
        /// Unique identifier used in stop functions to prevent double counting of function execution duration
        /// </summary>
        IFunctionExecutionToken FunctionExecutionToken { get; set; }

        /// <summary>
        /// Identifier of the data source, name / key
        /// </summary>
        string Identifier { get; set; }

        /// <summary>
        /// Flag that turns on periodic slicing down of the data to the specific time range within the StartTimestamp
        /// and End timestamps specified
        /// </summary>
        bool LimitByTimeRange { get; }

        /// <summary>
        /// Name of the mapper if specified (distance or otherwise)
        /// </summary>
        string MapperName { get; }

        /// <summary>
        /// Offset for the data storage to store the same data at different data offsets perhaps at runtime
        /// </summary>
        double ParameterOffset { get; set; }

        /// <summary>
        /// Supplied interval for the data requested, where the interval is the time span between resample intervals
        /// </summary>
        long RequestedInterval { get; set; }

        /// <summary>
        /// Flag that switches the mechanism of slicing to live acquisition
        /// </summary>
        bool IsLiveSession { get; set; }

        /// <summary>
        /// Sample capacity to be returned if non-interval based data is being requested
        /// </summary>
        int RequestedNumberOfSamples { get; }

        /// <summary>
        /// Timestamps for data requested to be interpolated only if RequestType is interpolated request
        /// </summary>
        long[] RequestedSampleTimestamps { get; }

        /// <summary>
        /// Underlying 'shape' and purpose of the Parameter Data and thus which data processor pipeline to execute
        /// </summary>
        RequestType RequestType { get; }

        /// <summary>
        /// Spacing control for the samples, the absolute value of the number is capacity of samples
        /// and the sign of the value is the direction of the samples in time
        /// </summary>
        PdaSampleIncrement SampleIncrement { get; }

        /// <summary>
        /// Combines source samples into each resampled value.
        /// </summary>
        ISampler Sampler { get; }

        /// <summary>
        /// Raw samples fetched from storage, which the pipeline stages consume.
        /// </summary>
        ISampleCollection SourceSamples { get; }

        /// <summary>
        /// Start timestamp range for the data source (could be duration or distance but it's up to the pipeline
        /// to interpret it correctly by reference to the mapping functions)
        /// </summary>
        PdaCurrentPosition StartPosition { get; }

        /// <summary>
        /// Start timestamp for data to extract or the distance start range
        /// </summary>
        long StartTimestamp { get; set; }

        /// <summary>
        /// Statistics calculated
        /// </summary>
        IParameterDataStatistics Statistics { get; set; }

        /// <summary>
        /// Whether the samples run forwards or backwards in time, matching the sign of
        /// SampleIncrement.
        /// </summary>
        StepDirection StepDirection { get; }

        /// <summary>
        /// The actual extents, within the Start and End timestamps above, of the source data may be
        /// smaller and this is recorded here for pipeline processor optimisation and identifying missing data
        /// purposes and which is calculated from the source data 
        /// </summary>
        TimeRange? TimeRangeOfData { get; set; }

        /// <summary>
        /// Flag which indicates that producing the standard statistics (without consideration of data statuses) is being requested
        /// </summary>
        bool WeightStatistics { get; set; }

        /// <summary>
        /// Appends one sample to the working set.
        /// </summary>
        void AddSample(Sample sample);

        /// <summary>
        /// Same as the overload above, with the sample given as its parts.
        /// </summary>
        void AddSample(double value, long timestamp, DataStatusType status);
        /// <summary>
        /// Clears the fetched samples so the data can be filled again.
        /// </summary>
        void ClearSourceSamples();
        /// <summary>
        /// Timespan used first when merging fetched segments.
        /// </summary>
        long GetInitialTimespanForMerge();

        /// <summary>
        /// Observing the request parameters whether the request has been satisfied
        /// </summary>
        bool SampleRequestSatisfied();

        /// <summary>
        /// Error mask for Exception at runtime
        /// </summary>
        uint ErrorMask { get; }

        /// <summary>
        /// Flag to detect when the parameter data has been flagged with an error
        /// </summary>
        bool IsInError { get; set; }

        /// <summary>
        /// Detect missing time ranges in PDA query
        /// </summary>
        List<TimeRange> MissingTimeranges { get; set; }


        /// <summary>
        /// Indicator that the Requested Number of Samples is set to a valid number for the request.
        /// </summary>
        bool FixedNumberOfSamples { get; }

        /// <summary>
        /// Number of samples to produce after resampling.
        /// </summary>
        int RequestedNumberOfResampledSamples { get; set; }

        /// <summary>
        /// How the results are returned to the caller.
        /// </summary>
        DataResultMode DataResultMode { get; set; }

        /// <summary>
        /// Which statistic the request asks for.
        /// </summary>
        StatisticOption StatisticOption { get; set; }
    }
}
