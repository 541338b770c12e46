/*
 * Collects samples into the parallel Data, Timestamp and DataStatus arrays of a ParameterValues
 * container and reads them back by index, by timestamp or by time range. Add writes at position
 * Count and grows the arrays by about 15% when they are full. Both range readers scan from index
 * zero and leave nextSampleIndex just past the last sample they emitted, so PeekNextSample and
 * PreviousSample read around the end of the most recent range read. Any "no sample" result is
 * timestamp 0, value NaN and status Missing.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal sealed class AdaptableSampleOutput : ISampleCollection
    {
        /// <summary>
        /// Fraction of the current capacity added each time the arrays run out of room.
        /// </summary>
        private const float ArrayResizePercentage = 0.15f;
        /// <summary>
        /// Cursor shared by both range readers and by PeekNextSample and PreviousSample; each range
        /// read resets it to zero.
        /// </summary>
        private int nextSampleIndex;
        private readonly ParameterValues samplesDataContainer;
        /// <summary>
        /// When true, a range read also emits the first sample whose timestamp is at or past the
        /// end timestamp.
        /// </summary>
        private readonly bool includeLastSample;
        private Sample nextSample;


        public AdaptableSampleOutput(ParameterValues samplesDataContainer, bool includeLastSample = false)
        {
            this.samplesDataContainer = samplesDataContainer;
            this.includeLastSample = includeLastSample;
            // Capacity starts at the container's MaxLength, while Count starts at zero, so the
            // first Add overwrites slot 0 of whatever the container already holds.
            ActualLength = this.samplesDataContainer.MaxLength;
            Count = 0;
        }

        public Sample this[int i] =>
            new(samplesDataContainer.Timestamp[i], samplesDataContainer.Data[i], samplesDataContainer.DataStatus[i]);

        public long ActualLength { get; private set; }

        public long Count { get; private set; }

        public long LastTimestamp { get; private set; }

        public void Add(Sample sample)
        {
            // Count can only reach ActualLength, never pass it, so this branch runs exactly when
            // the next slot does not exist yet.
            if (Count >= ActualLength)
            {
                var arrayLengthIncrement = (long) (ActualLength * ArrayResizePercentage);
                // With Count equal to ActualLength the test reduces to "increment is zero", so
                // small arrays grow by one. For example, capacity 100 gives an increment of 15 and
                // becomes 115, but capacity 4 gives 0.6, which truncates to 0, so it becomes 5.
                ActualLength +=  Count - ActualLength + arrayLengthIncrement == 0 ? 1 : arrayLengthIncrement;
                samplesDataContainer.Resize((int) ActualLength);
            }

            samplesDataContainer.Data[Count] = sample.Value;
            samplesDataContainer.Timestamp[Count] = sample.Timestamp;
            samplesDataContainer.DataStatus[Count] = sample.Status;

            // Count is advanced only after all three arrays are written, so the indexer never sees
            // a half-written sample below Count.
            Count++;
            LastTimestamp = sample.Timestamp;
        }

        /// <summary>
        /// Same growth and write steps as Add(Sample), taking the three values separately instead
        /// of building a Sample.
        /// </summary>
        public void Add(double data, long timestamp, DataStatusType dataStatus)
        {
            if (Count >= ActualLength)
            {
                var arrayLengthIncrement = (long) (ActualLength * ArrayResizePercentage);
                ActualLength += Count - ActualLength + arrayLengthIncrement == 0 ? 1 : arrayLengthIncrement;
                samplesDataContainer.Resize((int) ActualLength);
            }

            samplesDataContainer.Data[Count] = data;
            samplesDataContainer.Timestamp[Count] = timestamp;
            samplesDataContainer.DataStatus[Count] = dataStatus;

            Count++;
            LastTimestamp = timestamp;
        }

        /// <summary>
        /// Scans forward and relies on timestamps being in ascending order. It returns the exact
        /// match if there is one, otherwise the last sample before the requested time. With
        /// timestamps 10, 20 and 30, a request for 25 returns 20, a request for 35 returns 30, and
        /// a request for 5 returns the Missing sample. The stored status is ignored, and any sample
        /// found is reported as Sample. The range cursor is not touched.
        /// </summary>
        public Sample PeekSampleAtOrBefore(long timestamp)
        {
            var bestPrevSample = new Sample(0, double.NaN, DataStatusType.Missing);
            for (var i = 0; i < Count; i++)
            {
                var sampleTimestamp = samplesDataContainer.Timestamp[i];
                var nextBestPrevSample = new Sample(sampleTimestamp, samplesDataContainer.Data[i], DataStatusType.Sample);

                if (sampleTimestamp == timestamp)
                { 
                    return nextBestPrevSample;
                }

                if (sampleTimestamp > timestamp)
                {
                    return bestPrevSample;
                }

                bestPrevSample = nextBestPrevSample;
            }

            return bestPrevSample;
        }

        /// <summary>
        /// Emits the samples in the half-open range [start, end), plus the boundary sample when
        /// includeLastSample is set. With timestamps 10, 20 and 30 and a range of 15 to 30, it
        /// emits 20, and then 30 only when includeLastSample is true. Afterwards nextSampleIndex
        /// points at the first sample that was not emitted.
        /// </summary>
        public void GetSamplesInTimeRange(long startTimestamp, long endTimestamp, Action<Sample> addSample)
        {
            nextSampleIndex = 0;
            while (nextSampleIndex < Count)
            {
                if (samplesDataContainer.Timestamp[nextSampleIndex] < startTimestamp)
                {
                    nextSampleIndex++;
                    continue;
                }

                nextSample = new Sample(samplesDataContainer.Timestamp[nextSampleIndex], samplesDataContainer.Data[nextSampleIndex], samplesDataContainer.DataStatus[nextSampleIndex]);

                if (nextSample.Timestamp >= endTimestamp)
                {
                    if (!includeLastSample)
                    {
                        break;
                    }

                    // The cursor is advanced before the callback runs, so PreviousSample gives the
                    // boundary sample if the callback calls it.
                    nextSampleIndex++;
                    addSample(nextSample);
                    break;
                }

                nextSampleIndex++;
                addSample(nextSample);
            }

            nextSample = new Sample(0, double.NaN, DataStatusType.Missing);
        }

        public Sample PeekNextSample()
        {
            return nextSampleIndex < Count ? this[nextSampleIndex] : new Sample(0, double.NaN, DataStatusType.Missing);
        }

        public Sample PreviousSample()
        {
            return nextSampleIndex > 0 ? this[nextSampleIndex - 1] : new Sample(0, double.NaN, DataStatusType.Missing);
        }

        /// <summary>
        /// Lazy counterpart of GetSamplesInTimeRange. The cursor moves only as the caller
        /// enumerates. The final reset of nextSample runs only when the loop runs out of samples,
        /// not after yield break.
        /// </summary>
        public IEnumerable<Sample> SamplesInTimeRange(long startTimestamp, long endTimestamp)
        {
            nextSampleIndex = 0;
            while (nextSampleIndex < Count)
            {
                if (samplesDataContainer.Timestamp[nextSampleIndex] < startTimestamp)
                {
                    nextSampleIndex++;
                    continue;
                }

                nextSample = new Sample(samplesDataContainer.Timestamp[nextSampleIndex], samplesDataContainer.Data[nextSampleIndex], samplesDataContainer.DataStatus[nextSampleIndex]);

                if (nextSample.Timestamp >= endTimestamp)
                {
                    if (includeLastSample)
                    {
                        nextSampleIndex++;
                        yield return nextSample;
                    }

                    yield break;
                }

                nextSampleIndex++;
                yield return nextSample;
            }
            nextSample = new Sample(0, double.NaN, DataStatusType.Missing);
        }

        /// <summary>
        /// Copies the full length of the container arrays, not just Count entries, so each
        /// destination array must be at least that long or Array.Copy throws.
        /// </summary>
        public void ToArrays(double[] data, long[] time, DataStatusType[] status)
        {
            Array.Copy(samplesDataContainer.Data, data, samplesDataContainer.Data.Length);
            Array.Copy(samplesDataContainer.Timestamp, time, samplesDataContainer.Timestamp.Length);
            Array.Copy(samplesDataContainer.DataStatus, status, samplesDataContainer.DataStatus.Length);
        }

        /// <summary>
        /// Writes the status at any index inside the container array; the index is not checked
        /// against Count.
        /// </summary>
        public void UpdateSampleStatus(int index, DataStatusType newStatus)
        {
            samplesDataContainer.DataStatus[index] = newStatus;
        }

        public void Release()
        {
        }
    }
}
