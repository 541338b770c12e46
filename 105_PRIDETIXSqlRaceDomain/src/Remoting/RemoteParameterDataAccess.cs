using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Reads one parameter of a session served by a remote SQL Race server: every read is a request
    /// message answered by the server. Each request asks the channel getter for a channel, so
    /// requests spread over the controller's pooled channels. The cursor (GoTo) is kept here.
    /// </summary>
    internal class RemoteParameterDataAccess : ParameterDataAccessBase
    {
        private readonly PdaCounters pdaCounters;
        private readonly Func<IClientChannel> getClientChannel;
        private readonly IParameterValueObjectPool parameterValueObjectPool;
        /// <summary>
        /// Null until the first GetTimeRange call, so that first call only records the range and
        /// never counts as a change.
        /// </summary>
        private TimeRange? lastTimeRange;
        /// <summary>
        /// Only GetTimeRange increments this.
        /// </summary>
        private int dataChangedCounter;

        public RemoteParameterDataAccess(Session session, string parameterIdentifier, PdaCounters pdaCounters, Func<IClientChannel> getClientChannel,
            IParameterValueObjectPool parameterValueObjectPool)
            : base(session)
        {
            ParameterIdentifier = parameterIdentifier;
            this.pdaCounters = pdaCounters;
            this.getClientChannel = getClientChannel;
            this.parameterValueObjectPool = parameterValueObjectPool;
        }

        public override event EventHandler Invalidated;

        public override event EventHandler UnderlyingDataSourceChanged;

        /// <summary>
        /// Counts the changes of the parameter's time range seen in the server's answers.
        /// </summary>
        public override int DataChangedCounter => dataChangedCounter;

        /// <summary>
        /// The end of the data the server holds for the parameter, or the cursor when none.
        /// </summary>
        public override long CoverageCursor => GetTimeRange()?.EndTime ?? CurrentTime ?? 0;

        /// <summary>
        /// Null when the connection context is not a RemoteConnectionContext; that null is then
        /// sent in every request.
        /// </summary>
        private string ConnectionString => (Session.SessionContext.ConnectionContext as RemoteConnectionContext)?.LocalConnectionString;

        /// <summary>
        /// The channels asked for: those the caller chose, else all of the parameter's channels.
        /// </summary>
        private IList<uint> ChannelIds =>
            UserSpecifiedChannels?.ToList()
            ?? (Session.GetParameter(ParameterIdentifier) as ChannelBasedParameter)?.ChannelIds
            ?? new List<uint>();

        public string GetContextKey()
        {
            return this.ContextKey(ParameterIdentifier);
        }

        /// <summary>
        /// The cursor moves only after a read succeeds. A read that throws leaves it where it was.
        /// </summary>
        public override ParameterValues GetNextSamples(int numberOfSamples, StepDirection direction = StepDirection.Forward, ParameterValuesTemplate template = null)
        {
            var startTime = ValidateStartPositionOfPda();
            var values = GetSamples(numberOfSamples, startTime, direction, template);
            MoveCursorPast(values, direction);
            return values;
        }

        internal override ParameterValues GetSamples(int numberOfSamples, long startTime, StepDirection stepDirection, ParameterValuesTemplate template = null)
        {
            return RequestSamples(numberOfSamples, startTime, null, stepDirection, template);
        }

        /// <summary>
        /// Returns at most sampleSizeCap samples, always read forward, and neither reads nor moves
        /// the cursor.
        /// </summary>
        public override ParameterValues GetSamplesBetween(long startTimeStamp, long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap)
        {
            return RequestSamples(sampleSizeCap, startTimeStamp, endTimeStamp, StepDirection.Forward, null);
        }

        public override ParameterValues GetSamplesUntil(long endTimeStamp, int sampleSizeCap = DefaultSampleSizeCap)
        {
            var startTime = ValidateStartPositionOfPda();
            // An end equal to the cursor counts as forward. Example: cursor 1000, end 500 reads in
            // reverse.
            var direction = endTimeStamp >= startTime ? StepDirection.Forward : StepDirection.Reverse;
            var values = RequestSamples(sampleSizeCap, startTime, endTimeStamp, direction, null);
            MoveCursorPast(values, direction);
            return values;
        }

        public override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false,
            ParameterValuesTemplate template = null)
        {
            ValidateStartPositionOfPda();
            var values = GetNextData(numberOfSamples, withSampleMode, PdaCurrentPosition, SampleIncrement, linearInterpolation, string.Empty, string.Empty, template);
            // The cursor advances by step × requested count, whatever the server returned.
            // Example: increment 0, minimum interval 100, 10 samples moves it 1000. With a zero
            // increment, GetStep here and in the inner call each costs a server round trip.
            PdaCurrentPosition.IncrementBy(GetStep(SampleIncrement) * numberOfSamples);
            return values;
        }

        /// <summary>
        /// The server has no mapper of its own for this request, so the mapper and distance names
        /// are not sent: the values are taken at timestamps stepping sampleIncrement.
        /// </summary>
        internal override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode, PdaCurrentPosition startPosition, PdaSampleIncrement sampleIncrement,
            bool interpolate, string mapperName, string distanceParameterName, ParameterValuesTemplate template = null)
        {
            var request = new PdaRequestMessage(Session.Key, ConnectionString, ParameterIdentifier, ChannelIds, numberOfSamples, withSampleMode,
                startPosition.LongValue, GetStep(sampleIncrement), interpolate, null);
            return RequestData(request, numberOfSamples, withSampleMode, template);
        }

        public override ParameterValues GetData(long[] sampleTimestamps, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false,
            ParameterValuesTemplate template = null)
        {
            // The length guard matters because Min() throws on an empty array. An empty array
            // still sends nothing, since RequestData returns before sending when the count is
            // zero.
            var request = new PdaRequestMessage(Session.Key, ConnectionString, ParameterIdentifier, ChannelIds, sampleTimestamps.Length, withSampleMode,
                sampleTimestamps.Length > 0 ? sampleTimestamps.Min() : 0, 0, linearInterpolation, sampleTimestamps);
            return RequestData(request, sampleTimestamps.Length, withSampleMode, template);
        }

        public override IParameterDataStatistics GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            // SendAndReceive has already turned an ErrorMessage into an exception. An answer of
            // any other unexpected type fails this cast.
            var response = (PdaStatisticsMessageResponse)SendAndReceive(new PdaStatisticsRequestMessage(Session.Key, ConnectionString, ParameterIdentifier, ChannelIds,
                startTimeStamp, duration, weightStatistics, statisticOption));

            var statistics = new ParameterDataStatistics
            {
                SessionKey = Session.Key,
                TimeRange = new TimeRange(startTimeStamp, startTimeStamp + duration),
                DeltaValue = response.DeltaValue,
                MaximumValue = response.MaximumValue,
                MaximumTime = response.MaximumTime,
                MaximumStatus = response.MaximumStatus,
                MinimumValue = response.MinimumValue,
                MinimumTime = response.MinimumTime,
                MinimumStatus = response.MinimumStatus,
                MeanValue = response.MeanValue,
                StandardDeviation = response.StandardDeviation,
                SumOfSampleValues = response.SumOfSampleValues,
                SumOfSquaredSampleValues = response.SumOfSquaredSampleValues,
                NumberOfSamples = response.NumberOfSamples,
                AbsoluteMeanValue = response.AbsoluteMeanValue,
                SumOfAbsoluteSampleValues = response.SumOfAbsoluteSampleValues,
                StartValue = response.StartValue,
                EndValue = response.EndValue,
                GeometricMeanValue = response.GeometricMeanValue,
                RegressionInterceptValue = response.RegressionInterceptValue,
                RegressionSlopeValue = response.RegressionSlopeValue,
                RegressionRSquaredValue = response.RegressionRSquaredValue,
                NumberOfNansSkipped = response.NumberOfNansSkipped,
                WeightedCount = response.WeightedCount
            };

            // A supplied statisticsResult takes in the new figures and is returned, so callers can
            // accumulate over several calls.
            if (statisticsResult == null)
            {
                return statistics;
            }

            statisticsResult.AppendData(statistics);
            return statisticsResult;
        }

        public override IParameterDataStatistics GetLapStatistics(Lap lap, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            // Checked before LapTime.Value, so a missing lap time raises an ArgumentNullException
            // naming lap.
            if (lap.LapTime == null)
            {
                throw new ArgumentNullException(nameof(lap), "Lap time cannot be null when requesting lap statistics");
            }

            var statistics = GetDataStatistics(lap.StartTime, lap.LapTime.Value, weightStatistics, statisticOption, statisticsResult);
            // Set on the returned object, which is statisticsResult when one was supplied, so an
            // accumulated result carries the last lap.
            statistics.Lap = lap;
            return statistics;
        }

        public override long GetMinimumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            var response = (PdaMinimumSampleIntervalResponse)SendAndReceive(new PdaMinimumSampleIntervalRequest(Session.Key, ConnectionString, ParameterIdentifier,
                ChannelIds, sampleTime, useSubSampledChannels));
            return response.MinimumInterval;
        }

        public override long GetMaximumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            var response = (PdaMaximumSampleIntervalResponse)SendAndReceive(new PdaMaximumSampleIntervalRequest(Session.Key, ConnectionString, ParameterIdentifier,
                ChannelIds, sampleTime, useSubSampledChannels));
            return response.MaximumInterval;
        }

        [Obsolete("This method is deprecated please use GetMinimumSampleInterval() instead")]
        public override long? GetMaximumSampleRate()
        {
            var interval = GetMinimumSampleInterval(SampleTime, UseSubSampledChannels);
            return interval > 0 ? interval : null;
        }

        public override double GetMinimumFrequency()
        {
            var response = (PdaMinimumFrequencyResponse)SendAndReceive(new PdaMinimumFrequencyRequest(Session.Key, ConnectionString, ParameterIdentifier,
                ChannelIds, UseSubSampledChannels));
            return response.Frequency;
        }

        public override double GetMaximumFrequency()
        {
            var response = (PdaMaximumFrequencyResponse)SendAndReceive(new PdaMaximumFrequencyRequest(Session.Key, ConnectionString, ParameterIdentifier,
                ChannelIds, UseSubSampledChannels));
            return response.Frequency;
        }

        public override long? GetStartTime()
        {
            return GetTimeRange()?.StartTime;
        }

        public override long? GetEndTime()
        {
            return GetTimeRange()?.EndTime;
        }

        /// <summary>
        /// The time range the server holds for the parameter's channels; a change from the last
        /// one seen counts as a data change and is reported through UnderlyingDataSourceChanged.
        /// </summary>
        public override TimeRange? GetTimeRange()
        {
            var response = (TimerangeRequestMessageResponse)SendAndReceive(new PdaTimerangeRequestMessage(Session.Key, ConnectionString, ParameterIdentifier, ChannelIds));
            // A default range from the server means no data and becomes null.
            TimeRange? timeRange = response.TimeRange == default ? null : response.TimeRange;
            // A change to or from null counts too. Example: last 0–100, now 0–200 increments the
            // counter and raises the event before lastTimeRange is updated.
            if (lastTimeRange.HasValue && !lastTimeRange.Equals(timeRange))
            {
                dataChangedCounter++;
                UnderlyingDataSourceChanged?.Invoke(this, EventArgs.Empty);
            }

            lastTimeRange = timeRange;
            return timeRange;
        }

        public override long GetSamplesCount(long startTimeStamp, long endTimeStamp)
        {
            // Counters are optional; without them, calls are not counted.
            pdaCounters?.PdaGetSamplesCountCalls.Increment();
            var response = (PdaSamplesCountResponse)SendAndReceive(new PdaSamplesCountRequest(Session.Key, ConnectionString, ParameterIdentifier, ChannelIds,
                startTimeStamp, endTimeStamp));
            return response.Count;
        }

        private ParameterValues RequestSamples(int numberOfSamples, long startTime, long? endTime, StepDirection stepDirection, ParameterValuesTemplate template)
        {
            // The pool is used only without a template; a caller's template is filled in place
            // instead.
            var values = CreateOrValidate(template, numberOfSamples, SampleModeType.RawData, template == null ? parameterValueObjectPool : null);
            // A zero count sends no request and bumps no counter.
            if (numberOfSamples == 0)
            {
                values.SampleCount = 0;
                return values;
            }

            var response = RequestSampleResponse(numberOfSamples, startTime, endTime, stepDirection);
            // values was sized for numberOfSamples, so a longer answer is clamped to keep the
            // copies inside its arrays.
            var count = Math.Min(response.SampleCount, numberOfSamples);
            Array.Copy(response.SampleData, values.Data, count);
            Array.Copy(response.SampleStatus, values.DataStatus, count);
            Array.Copy(response.SampleTime, values.Timestamp, count);
            values.SampleCount = count;
            return values;
        }

        private PdaSampleRequestMessageResponse RequestSampleResponse(int maximumNumberOfSamples, long startTime, long? endTime, StepDirection stepDirection)
        {
            if (pdaCounters != null)
            {
                pdaCounters.PdaGetSamplesCalls.Increment();
                pdaCounters.PdaGetSamplesRequested.IncrementBy(maximumNumberOfSamples);
            }

            return (PdaSampleRequestMessageResponse)SendAndReceive(new PdaSampleRequestMessage(Session.Key, ConnectionString, ParameterIdentifier, ChannelIds,
                maximumNumberOfSamples, startTime, endTime, stepDirection));
        }

        /// <summary>
        /// The server answers one value per point, so the first, minimum and maximum values asked
        /// for by the sample mode all take that value.
        /// </summary>
        private ParameterValues RequestData(PdaRequestMessage request, int numberOfSamples, SampleModeType withSampleMode, ParameterValuesTemplate template)
        {
            var values = CreateOrValidate(template, numberOfSamples, withSampleMode, template == null ? parameterValueObjectPool : null);
            if (numberOfSamples == 0)
            {
                values.SampleCount = 0;
                return values;
            }

            var response = (PdaRequestMessageResponse)SendAndReceive(request);
            var count = Math.Min(response.SampleCount, numberOfSamples);
            // A null array is one the sample mode did not ask for and is skipped.
            foreach (var target in new[] { values.Data, values.DataFirst, values.DataMin, values.DataMax })
            {
                if (target != null)
                {
                    Array.Copy(response.SampleData, target, count);
                }
            }

            if (values.DataStatus != null)
            {
                Array.Copy(response.SampleStatus, values.DataStatus, count);
            }

            if (values.Timestamp != null)
            {
                Array.Copy(response.SampleTime, values.Timestamp, count);
            }

            values.SampleCount = count;
            return values;
        }

        /// <summary>
        /// Sends the request on a channel from the getter and returns the answer; an error answer
        /// throws.
        /// </summary>
        private MessageBase SendAndReceive(MessageBase request)
        {
            // The getter is called on every request, so consecutive requests may go on different
            // channels.
            var response = getClientChannel().SendAndReceiveMessage(request);
            if (response is ErrorMessage error)
            {
                throw new InvalidOperationException($"Remote data access of '{ParameterIdentifier}' failed: {error}");
            }

            return response;
        }

        private long GetStep(PdaSampleIncrement sampleIncrement)
        {
            // A nonzero increment is used as is. Zero falls back to the parameter's minimum sample
            // interval, which costs one extra round trip.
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

        private void MoveCursorPast(ParameterValues values, StepDirection direction)
        {
            // With no samples the cursor stays, so the next call asks from the same start.
            if (values.SampleCount == 0)
            {
                return;
            }

            var lastTimestamp = values.Timestamp[values.SampleCount - 1];
            // Steps one unit past the last returned timestamp so the next read does not return it
            // again. Example: last 5000 gives 5001 forward or 4999 in reverse.
            PdaCurrentPosition.Set(direction == StepDirection.Forward ? lastTimestamp + 1 : lastTimestamp - 1);
        }
    }
}
