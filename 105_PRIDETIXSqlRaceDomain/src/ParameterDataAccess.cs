using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Reads a parameter's data through the pipelines of its source data context: samples as they
    /// were stored (GetNextSamples, GetSamplesBetween), values at a fixed step or at given
    /// timestamps (GetNextData, GetData) and statistics over a time range. Raw values are decoded
    /// with the parameter's bit mask and turned into engineering values by its conversion.
    /// </summary>
    public class ParameterDataAccess : ParameterDataAccessBase, IParameterDataAccessInternal
    {
        private readonly ConversionBase conversion;
        private readonly IParameterValueObjectPool parameterValueObjectPool;
        private readonly ISampleArrayFactory sampleArrayFactory;
        private readonly BitMasker bitMasker;
        private ISourceDataContext sourceDataContext;
        private ErrorDefinition errorDefinition;
        private bool disposed;

        internal ParameterDataAccess(ParameterBase parameter, ConversionBase conversion, ISourceDataContext sourceDataContext, Session session,
            IParameterValueObjectPool parameterValueObjectPool, ISampleArrayFactory sampleArrayFactory)
            : base(session)
        {
            Parameter = parameter;
            ParameterIdentifier = parameter.Identifier;
            this.conversion = conversion;
            this.sourceDataContext = sourceDataContext;
            this.parameterValueObjectPool = parameterValueObjectPool;
            this.sampleArrayFactory = sampleArrayFactory;
            // Built once from the parameter's mask, byte order and shift, and handed to every
            // request through CreateParameterData.
            bitMasker = new BitMasker(parameter.DataBitMask, parameter.ByteOrder, parameter.BitShift);
        }

        public override event EventHandler Invalidated;

        public override event EventHandler UnderlyingDataSourceChanged;

        /// <summary>
        /// The parameter read.
        /// </summary>
        public ParameterBase Parameter { get; }

        /// <summary>
        /// Both counters depend on SampleTime and UseSubSampledChannels, so changing either can
        /// change the value read here.
        /// </summary>
        public override int DataChangedCounter => sourceDataContext.GetDataChangedCounter(SampleTime, UseSubSampledChannels);

        public override long CoverageCursor => sourceDataContext.GetCoverageCursor(SampleTime, UseSubSampledChannels);

        /// <summary>
        /// Where lap statistics are kept once worked out, or null to work them out on each request.
        /// </summary>
        internal StatisticsStore StatisticsStore { get; set; }

        /// <summary>
        /// The session's error definition for the parameter, or null.
        /// </summary>
        public ErrorDefinition ErrorDefinition => errorDefinition;

        internal void AssignErrorDefinition(ErrorDefinition definition)
        {
            errorDefinition = definition;
        }

        public override ParameterValues GetNextSamples(int numberOfSamples, StepDirection direction = StepDirection.Forward, ParameterValuesTemplate template = null)
        {
            // Checks the cursor before anything is read. The read itself does not move the cursor;
            // MoveCursorPast does that afterwards, from the samples actually returned.
            var startTime = ValidateStartPositionOfPda();
            var values = GetSamples(numberOfSamples, startTime, direction, template);
            MoveCursorPast(values, direction);
            return values;
        }

        /// <summary>
        /// Up to numberOfSamples samples from startTime on (forwards) or back from it (in reverse,
        /// latest first); the cursor does not move.
        /// </summary>
        internal override ParameterValues GetSamples(int numberOfSamples, long startTime, StepDirection stepDirection, ParameterValuesTemplate template = null)
        {
            // Without a template the values come from the object pool; a given template is checked
            // and filled, with no pool involved.
            var values = CreateOrValidate(template, numberOfSamples, SampleModeType.RawData, template == null ? parameterValueObjectPool : null);
            var timeRange = GetTimeRange();
            // A parameter with no data, or a request for zero samples, returns an empty result
            // without running any pipeline.
            if (timeRange == null || numberOfSamples == 0)
            {
                values.SampleCount = 0;
                return values;
            }

            var forward = stepDirection == StepDirection.Forward;
            // The range is always passed earliest first. Forwards it runs from startTime to the
            // end of the data; in reverse it runs from the start of the data up to startTime. The
            // direction then picks the pipeline, and CopySamples drops anything on the wrong side
            // of startTime.
            var samples = ReadSamples(RequestType.Samples, forward ? startTime : timeRange.Value.StartTime, forward ? timeRange.Value.EndTime : startTime,
                numberOfSamples, stepDirection);
            CopySamples(samples, values, numberOfSamples, startTime, stepDirection);
            return values;
        }

        /// <summary>
        /// The samples between the two timestamps (both included), earliest first, sampleSizeCap at most.
        /// </summary>
        public override ParameterValues GetSamplesBetween(long startTimeStamp, long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap)
        {
            var values = CreateOrValidate(null, sampleSizeCap, SampleModeType.RawData, parameterValueObjectPool);
            var samples = ReadSamples(RequestType.Samples, startTimeStamp, endTimeStamp, sampleSizeCap, StepDirection.Forward);
            CopySamples(samples, values, sampleSizeCap, startTimeStamp, StepDirection.Forward, endTimeStamp);
            return values;
        }

        /// <summary>
        /// The samples from the cursor up to endTimeStamp (forwards when it lies ahead, else backwards);
        /// the cursor moves past the last sample returned.
        /// </summary>
        public override ParameterValues GetSamplesUntil(long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap)
        {
            var startTime = ValidateStartPositionOfPda();
            // An end equal to the cursor counts as forwards.
            var direction = endTimeStamp >= startTime ? StepDirection.Forward : StepDirection.Reverse;
            var values = CreateOrValidate(null, sampleSizeCap, SampleModeType.RawData, parameterValueObjectPool);
            var samples = ReadSamples(RequestType.Samples, direction == StepDirection.Forward ? startTime : endTimeStamp,
                direction == StepDirection.Forward ? endTimeStamp : startTime, sampleSizeCap, direction);
            // The cursor, not the lower end of the range, is the start here. In reverse,
            // endTimeStamp becomes the lower bound.
            CopySamples(samples, values, sampleSizeCap, startTime, direction, endTimeStamp);
            MoveCursorPast(values, direction);
            return values;
        }

        public override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false,
            ParameterValuesTemplate template = null)
        {
            ValidateStartPositionOfPda();
            var values = GetNextData(numberOfSamples, withSampleMode, PdaCurrentPosition, SampleIncrement, linearInterpolation, string.Empty,
                MapperBuilder.Instance.DefaultDistanceParameter, template);
            // Moves the cursor to the timestamp that would follow the last one produced. For
            // example, a step of 1000 and 10 samples from 5000 leaves the cursor at 15000. GetStep
            // is asked again, so with a zero increment the minimum sample interval is read a
            // second time.
            PdaCurrentPosition.IncrementBy(GetStep(SampleIncrement) * numberOfSamples);
            return values;
        }

        /// <summary>
        /// numberOfSamples values, the first at startPosition and each next one sampleIncrement later.
        /// </summary>
        internal override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode, PdaCurrentPosition startPosition, PdaSampleIncrement sampleIncrement,
            bool interpolate, string mapperName, string distanceParameterName, ParameterValuesTemplate template = null)
        {
            var step = GetStep(sampleIncrement);
            var timestamps = new long[numberOfSamples];
            for (var i = 0; i < numberOfSamples; i++)
            {
                // The multiplication is done in long because step is long. For example, start 5000
                // and step 200 give 5000, 5200, 5400.
                timestamps[i] = startPosition.LongValue + i * step;
            }

            // The step also sizes the window of the last timestamp and how far past it the read
            // reaches.
            return Resample(timestamps, step, withSampleMode, interpolate, template);
        }

        public override ParameterValues GetData(long[] sampleTimestamps, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false,
            ParameterValuesTemplate template = null)
        {
            // A step of 0 makes the last window 1 unit wide and ends the read at the last given
            // timestamp.
            return Resample(sampleTimestamps, 0, withSampleMode, linearInterpolation, template);
        }

        void IParameterDataAccessInternal.GetNextData(long[] timestamps, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status)
        {
            // MinMax mode fills DataMin and DataMax, which CopyMinMax then copies out.
            var values = Resample(timestamps, 0, SampleModeType.MinMax, interpolate, null);
            CopyMinMax(values, timestamps.Length, ref minimumValues, ref maximumValues, ref status);
        }

        void IParameterDataAccessInternal.GetNextData(int numberOfSamples, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status)
        {
            ValidateStartPositionOfPda();
            var values = GetNextData(numberOfSamples, SampleModeType.MinMax, PdaCurrentPosition, SampleIncrement, interpolate, string.Empty, string.Empty, null);
            PdaCurrentPosition.IncrementBy(GetStep(SampleIncrement) * numberOfSamples);
            CopyMinMax(values, numberOfSamples, ref minimumValues, ref maximumValues, ref status);
        }

        public override IParameterDataStatistics GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            // The range covers startTimeStamp + duration, and both ends are included.
            return InternalGetLapStatistics(new TimeRange(startTimeStamp, startTimeStamp + duration), weightStatistics, statisticOption, statisticsResult);
        }

        public override IParameterDataStatistics GetLapStatistics(Lap lap, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            // The duration comes from LapTime, so a lap with no time cannot be measured.
            if (lap.LapTime == null)
            {
                throw new ArgumentNullException(nameof(lap), "Lap time cannot be null when requesting lap statistics");
            }

            var statistics = GetDataStatistics(lap.StartTime, lap.LapTime.Value, weightStatistics, statisticOption, statisticsResult);
            // When statisticsResult is given, that object is what gets the Lap.
            statistics.Lap = lap;
            return statistics;
        }

        /// <summary>
        /// Statistics of the samples in the time range (both ends included), added to statisticsResult when one is given.
        /// </summary>
        internal IParameterDataStatistics InternalGetLapStatistics(TimeRange timeRange, bool weightStatistics, StatisticOption statisticOption, IParameterDataStatistics statisticsResult)
        {
            IParameterDataStatistics statistics;
            // Without a store, or on a miss, the statistics are worked out from the samples; with
            // a store, a hit skips the read altogether.
            if (StatisticsStore == null || !StatisticsStore.TryGet(timeRange, out statistics))
            {
                // A count of 0 leaves the read bounded by time only. The pipeline may return
                // samples outside the range, so only those inside it, both ends included, are
                // kept.
                var samples = ReadSamples(RequestType.Statistics, timeRange.StartTime, timeRange.EndTime, 0, StepDirection.Forward)
                    .Where(sample => sample.Timestamp >= timeRange.StartTime && sample.Timestamp <= timeRange.EndTime)
                    .ToList();
                // Without a session the default key is used.
                statistics = ParameterDataStatistics.FromSamples(samples, timeRange, Session?.Key ?? default, weightStatistics);
                StatisticsStore?.Add(timeRange, statistics);
            }

            if (statisticsResult == null)
            {
                return statistics;
            }

            // The new statistics are merged into the caller's object, and that object is returned
            // in place of the new one.
            statisticsResult.AppendData(statistics);
            return statisticsResult;
        }

        public override long GetMinimumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            return sourceDataContext.DetermineMinimumSampleInterval(sampleTime, useSubSampledChannels);
        }

        public override long GetMaximumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            return sourceDataContext.DetermineMaximumSampleInterval(sampleTime, useSubSampledChannels);
        }

        [Obsolete("This method is deprecated please use GetMinimumSampleInterval() instead")]
        public override long? GetMaximumSampleRate()
        {
            var interval = GetMinimumSampleInterval(SampleTime, UseSubSampledChannels);
            // Any interval that is not positive maps to null.
            return interval > 0 ? interval : null;
        }

        /// <summary>
        /// Frequency of the slowest periodic channel, in Hz; NaN when no channel is periodic.
        /// </summary>
        public override double GetMinimumFrequency()
        {
            return sourceDataContext.DetermineMinimumFrequency(UseSubSampledChannels) ?? double.NaN;
        }

        /// <summary>
        /// Frequency of the fastest periodic channel, in Hz; NaN when no channel is periodic.
        /// </summary>
        public override double GetMaximumFrequency()
        {
            return sourceDataContext.DetermineMaximumFrequency(UseSubSampledChannels) ?? double.NaN;
        }

        public override long? GetStartTime()
        {
            return GetTimeRange()?.StartTime;
        }

        public override long? GetEndTime()
        {
            return GetTimeRange()?.EndTime;
        }

        public override TimeRange? GetTimeRange()
        {
            return sourceDataContext.GetTimeRange(SampleTime, UseSubSampledChannels);
        }

        /// <summary>
        /// Number of samples between the two timestamps, both included.
        /// </summary>
        public override long GetSamplesCount(long startTimeStamp, long endTimeStamp)
        {
            // A count of 0 bounds the read by time only. Samples the pipeline returns outside the
            // range are not counted.
            return ReadSamples(RequestType.Samples, startTimeStamp, endTimeStamp, 0, StepDirection.Forward)
                .LongCount(sample => sample.Timestamp >= startTimeStamp && sample.Timestamp <= endTimeStamp);
        }

        public void Invalidate()
        {
            // Consumers see UnderlyingDataSourceChanged before Invalidated.
            InvalidateAllPreviouslyRequestedData();
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads keep nothing between calls, so the data read before is dropped by reading it again;
        /// consumers are told through UnderlyingDataSourceChanged.
        /// </summary>
        public void InvalidateAllPreviouslyRequestedData()
        {
            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void UpdateSourceDataContext(ISourceDataContext newSourceDataContext)
        {
            var previous = sourceDataContext;
            // The new context is stored before the old one is disposed, so this object never holds
            // a disposed context. Passing the current context again keeps it alive.
            sourceDataContext = newSourceDataContext;
            if (!ReferenceEquals(previous, newSourceDataContext))
            {
                previous.SafeDispose();
            }

            // Raised even when the same context was passed in.
            UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        void IParameterDataAccessInternal.UpdateSourceDataContext(ISourceDataContext newSourceDataContext)
        {
            UpdateSourceDataContext(newSourceDataContext);
        }

        public override void Dispose()
        {
            // A second Dispose returns here, so the context is disposed only once.
            if (disposed)
            {
                return;
            }

            disposed = true;
            // This object owns whichever context it holds at this point, including one set through
            // UpdateSourceDataContext.
            sourceDataContext.SafeDispose();
            base.Dispose();
        }

        /// <summary>
        /// Reads the parameter's samples of the time range through the source data context's pipeline
        /// for the request type, in the step direction; numberOfSamples limits a sample request when
        /// positive. Data requests also get the samples just around the range.
        /// </summary>
        internal virtual IReadOnlyList<Sample> ReadSamples(RequestType requestType, long startTime, long endTime, int numberOfSamples, StepDirection stepDirection)
        {
            // The request is bounded by its time range, except for a sample request with a
            // positive count, which is bounded by that count instead.
            var data = CreateParameterData(requestType, startTime, endTime, numberOfSamples, stepDirection, requestType != RequestType.Samples || numberOfSamples <= 0);
            IDataProcessorPipeline pipeline;
            switch (requestType)
            {
                case RequestType.PeriodicData:
                case RequestType.SpecifiedTimestampData:
                    // One data pipeline per UseSubSampledChannels setting.
                    pipeline = sourceDataContext.DataPipelines[UseSubSampledChannels];
                    break;
                case RequestType.Statistics:
                    pipeline = sourceDataContext.StatisticsPipeline;
                    break;
                default:
                    // Only sample requests use the direction to choose a pipeline; statistics and
                    // data pipelines ignore it.
                    pipeline = stepDirection == StepDirection.Forward ? sourceDataContext.SamplePipeline : sourceDataContext.SampleReversedPipeline;
                    break;
            }

            var result = pipeline.Execute(data);
            // The pipeline's count is cast to int to size the list.
            var samples = new List<Sample>((int)result.SourceSamples.Count);
            for (var i = 0; i < result.SourceSamples.Count; i++)
            {
                samples.Add(result.SourceSamples[i]);
            }

            return samples;
        }

        private ParameterData CreateParameterData(RequestType requestType, long startTime, long endTime, int numberOfSamples, StepDirection stepDirection, bool limitByTimeRange)
        {
            var channels = sourceDataContext.GetChannelListForCurrentRequest(SampleTime, UseSubSampledChannels);
            // A null or empty UserSpecifiedChannels means every channel of the request is used.
            if (UserSpecifiedChannels != null && UserSpecifiedChannels.Count > 0)
            {
                channels = channels.Where(channel => UserSpecifiedChannels.Contains(channel.Id)).ToList();
            }

            return new ParameterData(ParameterIdentifier, channels, conversion, bitMasker, Parameter.ErrorBitmask, Parameter.OffsetValue,
                requestType, startTime, endTime, numberOfSamples, stepDirection, limitByTimeRange);
        }

        private long GetStep(PdaSampleIncrement sampleIncrement)
        {
            // A non-zero increment is used as given. Zero means the minimum sample interval, which
            // has to be positive.
            if (sampleIncrement.LongValue != 0)
            {
                return sampleIncrement.LongValue;
            }

            var interval = GetMinimumSampleInterval(SampleTime, UseSubSampledChannels);
            if (interval <= 0)
            {
                throw new InvalidOperationException("SampleTime must be set before reading data of a parameter with no periodic channel.");
            }

            return interval;
        }

        /// <summary>
        /// Copies the read samples that lie on the requested side of startTime (and up to endTime) into the values.
        /// </summary>
        private static void CopySamples(IReadOnlyList<Sample> samples, ParameterValues values, int maximumCount, long startTime, StepDirection direction, long? endTime = null)
        {
            var count = 0;
            // Samples outside the range are skipped and do not use up maximumCount.
            for (var i = 0; i < samples.Count && count < maximumCount; i++)
            {
                var sample = samples[i];
                // Forwards keeps startTime <= t <= endTime; in reverse it keeps endTime <= t <=
                // startTime. A missing endTime leaves that side open.
                var inRange = direction == StepDirection.Forward
                    ? sample.Timestamp >= startTime && (!endTime.HasValue || sample.Timestamp <= endTime.Value)
                    : sample.Timestamp <= startTime && (!endTime.HasValue || sample.Timestamp >= endTime.Value);
                if (!inRange)
                {
                    continue;
                }

                values.Data[count] = sample.Value;
                values.Timestamp[count] = sample.Timestamp;
                values.DataStatus[count] = sample.Status;
                count++;
            }

            values.SampleCount = count;
        }

        private void MoveCursorPast(ParameterValues values, StepDirection direction)
        {
            // An empty result leaves the cursor where it was.
            if (values.SampleCount == 0)
            {
                return;
            }

            var lastTimestamp = values.Timestamp[values.SampleCount - 1];
            // One time unit beyond the last sample, so the next call does not return it again. For
            // example, a last timestamp of 1000 gives 1001 forwards and 999 in reverse.
            PdaCurrentPosition.Set(direction == StepDirection.Forward ? lastTimestamp + 1 : lastTimestamp - 1);
        }

        /// <summary>
        /// One value for each timestamp: the sample at it, else the last one before it (or, with
        /// interpolate, the straight line between the samples around it). The first, minimum and
        /// maximum values cover the samples from the timestamp up to the next one (or up to step
        /// after it for the last).
        /// </summary>
        private ParameterValues Resample(long[] timestamps, long step, SampleModeType withSampleMode, bool interpolate, ParameterValuesTemplate template)
        {
            var count = timestamps.Length;
            var values = CreateOrValidate(template, count, withSampleMode, template == null ? parameterValueObjectPool : null);
            // Timestamp may be null for a template that does not hold timestamps.
            if (values.Timestamp != null)
            {
                Array.Copy(timestamps, values.Timestamp, count);
            }

            // SampleCount is the number of requested timestamps, even when no samples are found;
            // statuses then say Missing, BeforeStart or AfterEnd.
            values.SampleCount = count;
            if (count == 0)
            {
                return values;
            }

            var first = timestamps.Min();
            var last = timestamps.Max();
            // Min and Max are used because the given timestamps need not be in order. Reading step
            // past the last one lets its window hold samples.
            var samples = ReadSamples(RequestType.PeriodicData, first, last + Math.Max(step, 0), count, StepDirection.Forward).ToList();
            // Sorted so that LowerBound can binary-search sampleTimestamps.
            samples.Sort((a, b) => a.Timestamp.CompareTo(b.Timestamp));
            var sampleTimestamps = samples.Select(sample => sample.Timestamp).ToArray();

            for (var i = 0; i < count; i++)
            {
                var timestamp = timestamps[i];
                // Each window runs from its timestamp up to, but not including, the next one. For
                // example, 0, 100, 200 with step 100 give [0,100), [100,200), [200,300).
                var windowEnd = i + 1 < count ? timestamps[i + 1] : timestamp + Math.Max(step, 1);
                var (value, status) = ValueAt(samples, sampleTimestamps, timestamp, interpolate);

                // With no sample in the window, the first, minimum and maximum values all fall
                // back to the value at the timestamp.
                var firstValue = value;
                var minimum = value;
                var maximum = value;
                var index = LowerBound(sampleTimestamps, timestamp);
                var inWindow = false;
                for (var j = index; j < samples.Count && samples[j].Timestamp < windowEnd; j++)
                {
                    var sampleValue = samples[j].Value;
                    if (!inWindow)
                    {
                        firstValue = sampleValue;
                        minimum = sampleValue;
                        maximum = sampleValue;
                        inWindow = true;
                        continue;
                    }

                    minimum = Math.Min(minimum, sampleValue);
                    maximum = Math.Max(maximum, sampleValue);
                }

                // Data can be null when the mode has no RawData.
                if (values.Data != null && withSampleMode.HasFlag(SampleModeType.RawData))
                {
                    values.Data[i] = value;
                }

                if (withSampleMode.HasFlag(SampleModeType.FirstValue))
                {
                    values.DataFirst[i] = firstValue;
                }

                if (withSampleMode.HasFlag(SampleModeType.Minimum))
                {
                    values.DataMin[i] = minimum;
                }

                if (withSampleMode.HasFlag(SampleModeType.Maximum))
                {
                    values.DataMax[i] = maximum;
                }

                // The status comes from the value at the timestamp, not from the window.
                values.DataStatus[i] = status;
            }

            return values;
        }

        /// <summary>
        /// The value at the timestamp and its status: the sample there, the held or interpolated
        /// value between samples, BeforeStart before the first sample and AfterEnd after the last.
        /// </summary>
        private static (double value, DataStatusType status) ValueAt(List<Sample> samples, long[] sampleTimestamps, long timestamp, bool interpolate)
        {
            if (samples.Count == 0)
            {
                // NaN with Missing when the range held no samples at all.
                return (double.NaN, DataStatusType.Missing);
            }

            var index = LowerBound(sampleTimestamps, timestamp);
            // With repeated timestamps, LowerBound points at the first one, so that sample's value
            // is used.
            if (index < samples.Count && samples[index].Timestamp == timestamp)
            {
                return (samples[index].Value, samples[index].Status);
            }

            if (index == 0)
            {
                return (double.NaN, DataStatusType.BeforeStart);
            }

            var before = samples[index - 1];
            if (index == samples.Count)
            {
                // Past the last sample, its value is held and marked AfterEnd.
                return (before.Value, DataStatusType.AfterEnd);
            }

            if (!interpolate)
            {
                return (before.Value, before.Status);
            }

            var after = samples[index];
            // Here before.Timestamp < timestamp < after.Timestamp, so the divisor is never zero
            // and the fraction lies strictly between 0 and 1. For example, values 2 at 100 and 6
            // at 200 give 4 at 150.
            var fraction = (double)(timestamp - before.Timestamp) / (after.Timestamp - before.Timestamp);
            return (before.Value + (after.Value - before.Value) * fraction, DataStatusType.Sample | DataStatusType.Interpolated);
        }

        /// <summary>
        /// Index of the first timestamp at or after the value.
        /// </summary>
        private static int LowerBound(long[] sortedTimestamps, long value)
        {
            // BinarySearch may land on any one of several equal entries, and gives the complement
            // of the insertion point when nothing matches.
            var index = Array.BinarySearch(sortedTimestamps, value);
            if (index < 0)
            {
                return ~index;
            }

            // Steps back to the first of the equal entries.
            while (index > 0 && sortedTimestamps[index - 1] == value)
            {
                index--;
            }

            return index;
        }

        private static void CopyMinMax(ParameterValues values, int count, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status)
        {
            // Caller arrays long enough for count are reused and anything past count is left
            // untouched; shorter or null arrays are replaced, which is why they are passed by ref.
            if (minimumValues == null || minimumValues.Length < count)
            {
                minimumValues = new double[count];
            }

            if (maximumValues == null || maximumValues.Length < count)
            {
                maximumValues = new double[count];
            }

            if (status == null || status.Length < count)
            {
                status = new DataStatusType[count];
            }

            Array.Copy(values.DataMin, minimumValues, count);
            Array.Copy(values.DataMax, maximumValues, count);
            Array.Copy(values.DataStatus, status, count);
        }
    }
}
