/*
 * Presents a named constant as a sampled parameter. The value at a timestamp comes from that
 * constant's lap-level entry for the enclosing lap, then from the session-level constant, and
 * otherwise is a status-only sample. Range reads only consider the session start and lap start
 * times as sample points, so they yield one sample per distinct such time that has a value.
 * GetSamplesInTimerange and PeekNextSample share currentTimeForSampleCollection, which the
 * statistics channel reads between enumeration steps. Cursor-based reads move the position kept by
 * ParameterDataAccessBase.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    [Obsolete("ConstantParameterDataAccess is obsolete")]
    public class ConstantParameterDataAccess : ParameterDataAccessBase
    {
        private readonly Session session;
        private readonly string constantName;
        /// <summary>
        /// Collections are captured once from the session, so later lookups search whatever these
        /// collection objects hold at call time rather than re-reading the session.
        /// </summary>
        private readonly SessionDataItemsCollection<Constant> sessionConstants;
        private readonly ILapCollection laps;
        private readonly SessionDataItemsCollection<LapConstant> lapConstants;
        private readonly IParameterValueObjectPool parameterValueObjectPool;
        /// <summary>
        /// Candidate timestamp reached by GetSamplesInTimerange. It is null when no further lap
        /// start exists, and null is the state PeekNextSample reports as Missing.
        /// </summary>
        private long? currentTimeForSampleCollection;

        internal ConstantParameterDataAccess(Session session, string constantName, IParameterValueObjectPool parameterValueObjectPool) : base(session)
        {
            this.session = session;
            this.constantName = constantName;
            this.parameterValueObjectPool = parameterValueObjectPool;
            this.sessionConstants = session.Constants;
            this.laps = session.LapCollection;
            this.lapConstants = laps.Constants;
        }

        /// <summary>
        /// Always zero, so anything polling this counter for changes never sees one from this
        /// source.
        /// </summary>
        public override int DataChangedCounter
        {    
            get { return 0; }
        }

        public override event EventHandler Invalidated;

        public override event EventHandler UnderlyingDataSourceChanged;

        public override long GetMinimumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            throw new NotSupportedException();
        }

        public override long GetMaximumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            throw new NotSupportedException();
        }

        public override long CoverageCursor
        {
            get { return this.session.CoverageCursor; }
        }

        public override IParameterDataStatistics GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics = false, StatisticOption statisticOption = StatisticOption.None,
            IParameterDataStatistics statisticsResult = null)
        {
            // A new channel per call. It pulls samples through three delegates: the range
            // enumerator, the peek at the next candidate, and the point lookup, over start to
            // start plus duration.
            StatisticsDataChannel statisticsDataChannel = new StatisticsDataChannel();

            return statisticsDataChannel.ProcessData(startTimeStamp, startTimeStamp + duration, GetSamplesInTimerange, PeekNextSample, GetConstantValueAtTimestamp, weightStatistics,
                statisticOption, statisticsResult);
        }

        /// <summary>
        /// Once enumeration stops, the cursor holds the first candidate past the range end, so this
        /// returns the value just after the range. With no further lap start it returns a Missing
        /// sample with NaN at time 0.
        /// </summary>
        private Sample PeekNextSample()
        {
            if (!currentTimeForSampleCollection.HasValue)
            {
                return new Sample(0, double.NaN, DataStatusType.Missing);
            }

            return GetConstantValueAtTimestamp(currentTimeForSampleCollection.Value);
        }

        /// <summary>
        /// A lazy iterator, so the shared cursor only advances as the caller enumerates. Candidates
        /// whose lookup is not a real sample, such as Missing when no constant applies, are skipped
        /// but still advance the cursor. Example: session start 1000, lap starts 1000, 5000 and
        /// 9000, range 0 to 6000: it yields 1000 and 5000, then stops with the cursor at 9000.
        /// </summary>
        private IEnumerable<Sample> GetSamplesInTimerange(long startTime, long endTime)
        {
            currentTimeForSampleCollection = GetNextPossibleTimestamp(startTime);
            while (currentTimeForSampleCollection.HasValue && currentTimeForSampleCollection.Value <= endTime)
            {
                Sample sample = GetConstantValueAtTimestamp(currentTimeForSampleCollection.Value);
                if (sample.IsSample())
                {
                    yield return sample;
                }
                // Searching from one past the current candidate guarantees progress, even when
                // several laps share a start time.
                currentTimeForSampleCollection = GetNextPossibleTimestamp(currentTimeForSampleCollection.Value + 1);
            }
        }

        public override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode = SampleModeType.RawData, bool linearInterpolation = false,
            ParameterValuesTemplate template = null)
        {
            ValidateStartPositionOfPda();
            // Reads from the base cursor with its increment, without interpolation or a mapper,
            // using the default distance parameter.
            return GetNextData(numberOfSamples, withSampleMode, PdaCurrentPosition, SampleIncrement, false, string.Empty, MapperBuilder.Instance.DefaultDistanceParameter, template);
        }

        public override ParameterValues GetSamplesBetween(long startTimeStamp, long endTimeStamp, int sampleSizeCap = 10000)
        {
            var index = 0;
            // Take stops the iterator right after the last accepted sample, so the shared cursor
            // is left on that sample's timestamp.
            var samples = GetSamplesInTimerange(startTimeStamp, endTimeStamp).Take(sampleSizeCap).ToList();
            var count = samples.Count;
            // At most sampleSizeCap samples are taken, so count never exceeds the buffer, which is
            // sized by sampleSizeCap.
            var values = CreateOrValidate(null, sampleSizeCap, parameterValueObjectPool: parameterValueObjectPool);
            // Only the first count slots of the parallel Data, DataStatus and Timestamp arrays are
            // filled below; the rest of the buffer is left as created.
            values.SampleCount = count;

            foreach (Sample sample in samples)
            {
                values.Data[index] = sample.Value;
                values.DataStatus[index] = sample.Status;
                values.Timestamp[index] = sample.Timestamp;
                index++;
            }

            return values;
        }

        /// <summary>
        /// Any timestamp at or before the session start maps to the session start. Later timestamps
        /// jump to the start of the first lap, in collection order, starting at or after them. Null
        /// ends the range enumeration.
        /// </summary>
        private long? GetNextPossibleTimestamp(long timestamp)
        {
            if (timestamp <= session.StartTime)
            {
                return session.StartTime;
            }
            var lap = laps.FirstOrDefault(lap => lap.StartTime >= timestamp);
            if (lap == null)
            {
                return null;
            }

            return lap.StartTime;
        }

        private long? GetPreviousPossibleTimestamp(long timestamp)
        {
            if (timestamp < session.StartTime)
            {
                return null;
            }
            var lap = laps.LastOrDefault(lap => lap.StartTime <= timestamp);
            return lap?.StartTime ?? session.StartTime;
        }

        public override IParameterDataStatistics GetLapStatistics(Lap lap, bool weightStatistics = false,
            StatisticOption statisticOption = StatisticOption.None, IParameterDataStatistics statisticsResult = null)
        {
            // The statistics window is built from the lap time, so a lap without one cannot be
            // measured.
            if (lap.LapTime == null)
            {
                throw new ArgumentNullException("lap", "Lap time cannot be null when requesting lap statistics");
            }

            return GetDataStatistics(lap.StartTime, lap.LapTime.Value, weightStatistics, statisticOption, statisticsResult);
        }

        public override long? GetStartTime()
        {
            TimeRange? range = GetTimeRange();
            return range?.StartTime;
        }

        public override long? GetEndTime()
        {
            TimeRange? range = GetTimeRange();
            return range?.EndTime;
        }

        public override TimeRange? GetTimeRange()
        {
            // The last lap-constant entry with this name wins. Its range is used only if a lap
            // with that number exists and has an end time.
            LapConstant lapConstant = lapConstants.LastOrDefault(x => x.Name == constantName);
            if (lapConstant != null)
            {
                Lap lap = laps.LastOrDefault(x => x.Number == lapConstant.LapNumber);
                if (lap != null)
                {
                    if (lap.EndTime.HasValue)
                    {
                        return new TimeRange(lap.StartTime, lap.EndTime.Value);
                    }
                }
            }

            // Falls back to the whole session when a session-level constant exists. With neither,
            // the result is null, and so are GetStartTime and GetEndTime.
            if (sessionConstants.FirstOrDefault(x => x.Name == constantName) != null)
            {
                return new TimeRange(session.StartTime, session.EndTime);
            }

            return null;
        }

        internal override ParameterValues GetNextData(int numberOfSamples, SampleModeType withSampleMode, PdaCurrentPosition startPosition, PdaSampleIncrement sampleIncrement,
            bool interpolate, string mapperName, string distanceParameterName, ParameterValuesTemplate template = null)
        {
            // Steps from startPosition by SampleTime per slot. For example, start 1000 with
            // SampleTime 10 and three samples looks up 1000, 1010 and 1020.
            var samples = CreateOrValidate(template, numberOfSamples, withSampleMode, parameterValueObjectPool);
            var workingTimeStamp = startPosition.LongValue;
            for (int i = 0; i < numberOfSamples; i++)
            {
                Sample sample = GetConstantValueAtTimestamp(workingTimeStamp);

                // A constant has no spread within a step, so every requested mode (first, min,
                // max, raw) receives the same value.
                if (withSampleMode.HasFlag(SampleModeType.FirstValue))
                {
                    samples.DataFirst[i] = sample.Value;
                }

                if (withSampleMode.HasFlag(SampleModeType.Minimum))
                {
                    samples.DataMin[i] = sample.Value;
                }

                if (withSampleMode.HasFlag(SampleModeType.Maximum))
                {
                    samples.DataMax[i] = sample.Value;
                }

                if (withSampleMode.HasFlag(SampleModeType.RawData))
                {
                    samples.Data[i] = sample.Value;
                }

                samples.DataStatus[i] = sample.Status;
                workingTimeStamp += SampleTime;
            }

            return samples;
        }

        internal override ParameterValues GetSamples(int numberOfSamples, long startTime, StepDirection stepDirection, ParameterValuesTemplate template = null)
        {
            // Reads forward from startTime with no upper bound, capped at numberOfSamples.
            var values = GetSamplesBetween(startTime, long.MaxValue, numberOfSamples);
            if (template == null)
            {
                return values;
            }

            // Copies only as much as both arrays hold, so a smaller template truncates and a
            // larger one keeps its tail.
            Array.Copy(values.Data, template.Data, Math.Min(values.Data.Length, template.Data.Length));
            Array.Copy(values.DataStatus, template.DataStatus, Math.Min(values.DataStatus.Length, template.DataStatus.Length));
            Array.Copy(values.Timestamp, template.Timestamp, Math.Min(values.Timestamp.Length, template.Timestamp.Length));

            // The count is clamped to the template length, so the result never claims more samples
            // than its arrays hold.
            return OverTemplate(template, Math.Min(values.SampleCount, template.Data.Length));
        }

        /// <summary>
        /// The result over the caller's template arrays, holding the count copied into them.
        /// </summary>
        private static ParameterValues OverTemplate(ParameterValuesTemplate template, int count)
        {
            var result = new ParameterValues();
            result.AssignData(template.Data.Length, template.Data, template.Timestamp, template.DataStatus);
            result.SampleCount = count;
            return result;
        }

        public override ParameterValues GetNextSamples(int numberOfSamples, StepDirection direction = StepDirection.Forward, ParameterValuesTemplate template = null)
        {
            // Forward reads toward long.MaxValue and reverse reads toward 0, both capped at the
            // base SampleSizeCap. GetSamplesUntil orders the bounds and moves the cursor.
            ParameterValues values = direction == StepDirection.Forward ? GetSamplesUntil(long.MaxValue, SampleSizeCap) : GetSamplesUntil(0, SampleSizeCap);
            if (template == null)
            {
                return values;
            }

            Array.Copy(values.Data, template.Data, Math.Min(values.Data.Length, template.Data.Length));
            Array.Copy(values.DataStatus, template.DataStatus, Math.Min(values.DataStatus.Length, template.DataStatus.Length));
            Array.Copy(values.Timestamp, template.Timestamp, Math.Min(values.Timestamp.Length, template.Timestamp.Length));

            return OverTemplate(template, Math.Min(values.SampleCount, template.Data.Length));
        }

        public override ParameterValues GetSamplesUntil(long endTimeStamp, int sampleSizeCap = 10000)
        {
            // Direction comes from where the end lies relative to the current time, not from the
            // order of the bounds.
            var direction = endTimeStamp >= this.CurrentTime
                ? StepDirection.Forward
                : StepDirection.Reverse;
            long startPosition = this.ValidateStartPositionOfPda();
            // The bounds are ordered so GetSamplesBetween always receives start no later than end,
            // whichever way the cursor is moving.
            ParameterValues samples = this.GetSamplesBetween(Math.Min(startPosition, endTimeStamp), Math.Max(startPosition, endTimeStamp), sampleSizeCap);

            if (samples.SampleCount > 0)
            {
                if (direction == StepDirection.Forward)
                {
                    // Forward reads leave the cursor one past the last returned sample, so the
                    // next call does not repeat it. Reverse reads leave it one before the first
                    // sample. An empty result leaves the cursor unchanged.
                    this.PdaCurrentPosition.Set(samples.Timestamp[samples.SampleCount - 1] + 1);
                }
                else
                {
                    this.PdaCurrentPosition.Set(samples.Timestamp[0] - 1);
                }
            }
            return samples;
        }

        [Obsolete("This method is deprecated please use GetMinimumSampleInterval() instead")]
        public override long? GetMaximumSampleRate()
        {
            return null;
        }

        public override double GetMinimumFrequency()
        {
            throw new NotSupportedException();
        }

        public override double GetMaximumFrequency()
        {
            throw new NotSupportedException();
        }

        internal Sample GetConstantValueAtTimestamp(long timestamp)
        {
            // Priority is constant value, then BeforeStart, then AfterEnd, then Missing. Example:
            // session 1000 to 20000 with no matching constant: time 500 gives BeforeStart with
            // value 0, and 25000 gives AfterEnd.
            Constant constant = GetConstantForTimestamp(timestamp);
            if (constant != null)
            {
                return new Sample(timestamp, constant.ToDoubleValue(), DataStatusType.Sample);
            }

            if (timestamp < session.StartTime)
            {
                return new Sample(timestamp, 0, DataStatusType.BeforeStart);
            }

            if (timestamp > session.EndTime)
            {
                return new Sample(timestamp, 0, DataStatusType.AfterEnd);
            }

            return new Sample(timestamp, 0, DataStatusType.Missing);
        }

        private Constant GetConstantForTimestamp(long timestamp)
        {
            // Laps without a time range are ignored. If several lap ranges contain the timestamp,
            // the last one in the collection is used.
            Lap lapEnclosingTimestamp = laps.LastOrDefault(x => x.TimeRange != null && x.TimeRange.Value.Contains(timestamp));
            if (lapEnclosingTimestamp != null)
            {
                // A lap constant applies only when both its name and its lap number match.
                // Otherwise the session-level constant below is used, and the result is null if
                // none exists.
                LapConstant lapConstant = lapConstants.FirstOrDefault(x => x.Name == constantName && x.LapNumber == lapEnclosingTimestamp.Number);
                if (lapConstant != null)
                {
                    return lapConstant;
                }
            }

            Constant constant = sessionConstants.FirstOrDefault(x => x.Name == constantName);
            return constant;
        }

        /// <summary>
        /// Uses the same lap-then-session lookup as the numeric path and returns string.Empty
        /// instead of null when no constant applies.
        /// </summary>
        public string GetTextAtTimestamp(long timestamp)
        {
            Constant constant = GetConstantForTimestamp(timestamp);
            if (constant != null)
            {
                return constant.ToStringValue();
            }

            return string.Empty;
        }

        public override ParameterValues GetData(long[] sampleTimestamps, SampleModeType withSampleMode = SampleModeType.RawData,
            bool linearInterpolation = false, ParameterValuesTemplate template = null)
        {
            var values = CreateOrValidate(template, sampleTimestamps.Length, withSampleMode, parameterValueObjectPool);
            // Output timestamps are the caller's, copied as given. Each one is looked up on its
            // own, so unordered or repeated timestamps each get their own value.
            Array.Copy(sampleTimestamps, values.Timestamp, sampleTimestamps.Length);
            
            for (int index = 0; index < sampleTimestamps.Length; index++)
            {
                Sample sample = GetConstantValueAtTimestamp(sampleTimestamps[index]);
                if (withSampleMode.HasFlag(SampleModeType.FirstValue))
                {
                    values.DataFirst[index] = sample.Value;
                }

                if (withSampleMode.HasFlag(SampleModeType.Minimum))
                {
                    values.DataMin[index] = sample.Value;
                }

                if (withSampleMode.HasFlag(SampleModeType.Maximum))
                {
                    values.DataMax[index] = sample.Value;
                }

                if (withSampleMode.HasFlag(SampleModeType.RawData))
                {
                    values.Data[index] = sample.Value;
                }

                values.DataStatus[index] = sample.Status;
            }

            return values;
        }
    }
}
