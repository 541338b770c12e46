using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Reads the data of one parameter of a session: a cursor (GoTo) that the sample and data reads
    /// move on from, reads by time range, at given timestamps, and statistics.
    /// </summary>
    public abstract class ParameterDataAccessBase : IParameterDataAccess
    {
        /// <summary>
        /// Default number of samples a range read returns at most.
        /// </summary>
        public const int DefaultSampleSizeCap = 10000;

        private long sampleTime;

        protected ParameterDataAccessBase()
        {
            PdaCurrentPosition = new PdaCurrentPosition();
            SampleIncrement = new PdaSampleIncrement();
            SampleSizeCap = DefaultSampleSizeCap;
            UseSubSampledChannels = true;
        }

        protected ParameterDataAccessBase(Session session)
            : this()
        {
            Session = session;
        }

        /// <summary>
        /// Raised when the data held for this access object is no longer valid.
        /// </summary>
        public abstract event EventHandler Invalidated;

        /// <summary>
        /// Raised when the data source behind this access object (channels, function) changes.
        /// </summary>
        public abstract event EventHandler UnderlyingDataSourceChanged;

        /// <summary>
        /// Session the parameter belongs to.
        /// </summary>
        public Session Session { get; protected set; }

        /// <summary>
        /// Identifier of the parameter read.
        /// </summary>
        public string ParameterIdentifier { get; protected set; }

        /// <summary>
        /// Step between two values returned by GetNextData, in ticks.
        /// </summary>
        public long SampleTime
        {
            get => sampleTime;
            set
            {
                sampleTime = value;
                SampleIncrement.Set(value);
            }
        }

        /// <summary>
        /// Most samples that one read returns when the caller gives no count.
        /// </summary>
        public int SampleSizeCap { get; set; }

        /// <summary>
        /// Whether the sub-sampled channels of the parameter may be read where they give enough data.
        /// </summary>
        public bool UseSubSampledChannels { get; set; }

        /// <summary>
        /// Channels the caller restricted this access object to, or null for all of the parameter's channels.
        /// </summary>
        public IReadOnlyList<uint> UserSpecifiedChannels { get; set; }

        /// <summary>
        /// The current read position, or null before the first GoTo.
        /// </summary>
        public long? CurrentTime => PdaCurrentPosition.HasValue ? PdaCurrentPosition.LongValue : null;

        /// <summary>
        /// Changes each time data of the parameter is added or changed.
        /// </summary>
        public abstract int DataChangedCounter { get; }

        /// <summary>
        /// Timestamp up to which the data is complete.
        /// </summary>
        public abstract long CoverageCursor { get; }

        internal PdaCurrentPosition PdaCurrentPosition { get; }

        internal PdaSampleIncrement SampleIncrement { get; }

        /// <summary>
        /// Moves the read position to the timestamp.
        /// </summary>
        public virtual void GoTo(long timestamp)
        {
            PdaCurrentPosition.Set(timestamp);
        }

        public abstract ParameterValues GetNextSamples(int numberOfSamples, StepDirection direction = StepDirection.Forward, ParameterValuesTemplate template = null);

        public abstract ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false, ParameterValuesTemplate template = null);

        public abstract ParameterValues GetData(long[] sampleTimestamps, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false, ParameterValuesTemplate template = null);

        public abstract ParameterValues GetSamplesBetween(long startTimeStamp, long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap);

        public abstract ParameterValues GetSamplesUntil(long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap);

        public abstract IParameterDataStatistics GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None, IParameterDataStatistics statisticsResult = null);

        public abstract IParameterDataStatistics GetLapStatistics(Lap lap, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None, IParameterDataStatistics statisticsResult = null);

        public abstract long GetMinimumSampleInterval(long sampleTime, bool useSubSampledChannels);

        public abstract long GetMaximumSampleInterval(long sampleTime, bool useSubSampledChannels);

        [Obsolete("This method is deprecated please use GetMinimumSampleInterval() instead")]
        public abstract long? GetMaximumSampleRate();

        public abstract double GetMinimumFrequency();

        public abstract double GetMaximumFrequency();

        public abstract long? GetStartTime();

        public abstract long? GetEndTime();

        public abstract TimeRange? GetTimeRange();

        /// <summary>
        /// Number of samples between the two timestamps, both included.
        /// </summary>
        public virtual long GetSamplesCount(long startTimeStamp, long endTimeStamp)
        {
            var samples = GetSamplesBetween(startTimeStamp, endTimeStamp, int.MaxValue / 16);
            return samples.SampleCount;
        }

        /// <summary>
        /// Reads numberOfSamples samples from startTime on, in the step direction, without moving the cursor.
        /// </summary>
        internal abstract ParameterValues GetSamples(int numberOfSamples, long startTime, StepDirection stepDirection, ParameterValuesTemplate template = null);

        /// <summary>
        /// Reads numberOfSamples values stepping sampleIncrement from startPosition.
        /// </summary>
        internal abstract ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode, PdaCurrentPosition startPosition, PdaSampleIncrement sampleIncrement,
            bool interpolate, string mapperName, string distanceParameterName, ParameterValuesTemplate template = null);

        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The current read position; reads need one, so a missing GoTo is an error.
        /// </summary>
        protected long ValidateStartPositionOfPda()
        {
            if (!PdaCurrentPosition.HasValue)
            {
                throw new InvalidOperationException("The start position has not been set. Call GoTo() before reading data.");
            }

            return PdaCurrentPosition.LongValue;
        }

        /// <summary>
        /// Result values for numberOfSamples samples: the template's arrays when one is given (they
        /// must hold numberOfSamples), else arrays rented from the pool or new ones. The value arrays
        /// that the sample mode asks for are all present; SampleCount is numberOfSamples until the
        /// caller sets the count it filled.
        /// </summary>
        internal static ParameterValues CreateOrValidate(ParameterValuesTemplate template, int numberOfSamples, SampleModeType withSampleMode = SampleModeType.RawData,
            IParameterValueObjectPool parameterValueObjectPool = null)
        {
            if (numberOfSamples < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfSamples), "The number of samples cannot be negative.");
            }

            ParameterValues values;
            if (template != null)
            {
                ValidateTemplateArray(template.Data, numberOfSamples, "Data");
                ValidateTemplateArray(template.DataStatus, numberOfSamples, "DataStatus");
                ValidateTemplateArray(template.Timestamp, numberOfSamples, "Timestamp");
                values = new ParameterValues();
                values.AssignData(numberOfSamples,
                    template.Data ?? new double[numberOfSamples],
                    template.Timestamp ?? new long[numberOfSamples],
                    template.DataStatus ?? new DataStatusType[numberOfSamples]);
            }
            else if (parameterValueObjectPool != null)
            {
                values = parameterValueObjectPool.Rent(numberOfSamples);
            }
            else
            {
                values = new ParameterValues();
                values.AssignData(numberOfSamples, new double[numberOfSamples], new long[numberOfSamples], new DataStatusType[numberOfSamples]);
            }

            if (withSampleMode.HasFlag(SampleModeType.FirstValue) && (values.DataFirst == null || values.DataFirst.Length < numberOfSamples))
            {
                values.DataFirst = new double[numberOfSamples];
            }

            if (withSampleMode.HasFlag(SampleModeType.Minimum) && (values.DataMin == null || values.DataMin.Length < numberOfSamples))
            {
                values.DataMin = new double[numberOfSamples];
            }

            if (withSampleMode.HasFlag(SampleModeType.Maximum) && (values.DataMax == null || values.DataMax.Length < numberOfSamples))
            {
                values.DataMax = new double[numberOfSamples];
            }

            values.SampleCount = numberOfSamples;
            return values;
        }

        private static void ValidateTemplateArray<T>(T[] array, int numberOfSamples, string name)
        {
            if (array != null && array.Length < numberOfSamples)
            {
                throw new ArgumentException($"The template's {name} array holds {array.Length} values, fewer than the {numberOfSamples} requested.", "template");
            }
        }
    }
}
