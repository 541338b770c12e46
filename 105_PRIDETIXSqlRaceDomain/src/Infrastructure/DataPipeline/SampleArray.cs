/*
 * Stores samples appended in order inside a list of fixed 2048-element arrays, and reads them back
 * by index or through a forward-only cursor. Add fills the current chunk and then moves to the
 * next one, reusing chunks kept from before a Reset. The two range readers share nextSampleIndex
 * and nextSample, so each call resumes where the last one stopped, and calls with rising windows
 * walk the data once. PeekNextSample and PreviousSample report the samples on either side of that
 * cursor. Reset rewinds the count and the cursor but keeps the chunks.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIDETIX.SqlRace.Domain.Enumerators;
using DataStatusType = SELNEVO.Core.DataStatusType;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Provides a container for storing and navigating <see cref="Sample"/>s.  Performance is optimised
    /// by storing arrays of samples in a list so that continuous memory is not required.  
    /// </summary>
    internal class SampleArray : ISampleArray
    {
        /// <summary>
        /// Must stay 2048, because the indexer and the range readers split an index with &gt;&gt;
        /// 11 and &amp; 2047 instead of reading this value.
        /// </summary>
        private const int SampleArrayCapacity = 2048; // 2^11
        private const int DefaultListCapacity = 10;

        /// <summary>
        /// Chunks are never removed. After a Reset they stay in the list, and later Adds overwrite
        /// them in place.
        /// </summary>
        private readonly List<Sample[]> internalDataField;
        private readonly int arrayCapacity;

        /// <summary>
        /// Read cursor shared by both range readers; it only moves forward until Reset.
        /// </summary>
        private int nextSampleIndex;
        private Sample nextSample;

        private int internalCount; // Count of the number of samples
        private int currentListIndex;
        private int currentArrayIndex;

        public SampleArray()
        {
            arrayCapacity = SampleArrayCapacity;
            internalDataField = new List<Sample[]>(DefaultListCapacity) { new Sample[arrayCapacity] };
        }

        public int Count
        {
            get { return internalCount;  }
        }

        /// <summary>
        /// Indexer to retrieve samples from the SampleArray
        /// </summary>
        public Sample this[int i]
        {
            // Splits the index into chunk and slot: i = 2050 gives chunk 2050 >> 11 = 1 and slot
            // 2050 & 2047 = 2. i is not checked against Count, so a slot past the last Add returns
            // whatever that chunk holds.
            [SuppressMessage("Microsoft.Performance", "CA1811", Justification = "This set is used in the tests.")]
            get { return internalDataField[i >> 11][i & 2047]; }
        }

        /// <summary>
        /// Add a new sample to the end of the SampleArray
        /// </summary>
        public void Add(Sample data)
        {
            // If need to add to the next array
            if (currentArrayIndex == arrayCapacity)
            {
                // The current chunk is full. For example, the 2049th sample (index 2048) lands in
                // chunk 1, slot 0.
                currentArrayIndex = 0;

                // If we've reached the current capacity, we need to extend our list
                if (++currentListIndex >= internalDataField.Count)
                {   
                    var additionalSampleArray = new Sample[arrayCapacity];
                    internalDataField.Add(additionalSampleArray);   
                }

                internalDataField[currentListIndex][currentArrayIndex++] = data;
            }
            else
            {
                internalDataField[currentListIndex][currentArrayIndex++] = data;   
            }

            internalCount++;
        }

        public IEnumerable<Sample> SamplesInTimeRange(long startTimestamp, long endTimestamp)
        {
            // Skips samples before startTimestamp. This forward scan gives correct windows only
            // when samples were added in non-decreasing timestamp order.
            while (nextSampleIndex < internalCount)
            {
                nextSample = internalDataField[nextSampleIndex >> 11][nextSampleIndex & 2047];

                if (nextSample.Timestamp >= startTimestamp)
                { 
                    break;
                }

                nextSampleIndex++;
            }

            while (nextSampleIndex < internalCount)
            {
                nextSample = internalDataField[nextSampleIndex >> 11][nextSampleIndex & 2047];
                // The first sample at or after endTimestamp ends the window without advancing the
                // cursor, so the next call starts with it and PeekNextSample returns it.
                if (nextSample.Timestamp >= endTimestamp)
                {
                    yield break;
                }

                yield return nextSample;

                // Runs only when the caller asks for the next item, so an enumeration abandoned
                // early leaves the cursor on the last yielded sample.
                nextSampleIndex++;
            }

            // Reaching the end stores a (0, 0, Missing) sample as the end-of-data marker that
            // PeekNextSample returns.
            nextSample = new Sample(0, 0, DataStatusType.Missing);
            yield break;
        }

        /// <summary>
        /// Same cursor walk as SamplesInTimeRange, but it runs at once and passes each sample in
        /// [start, end) to addSample instead of yielding it.
        /// </summary>
        public void GetSamplesInTimeRange(long startTimestamp, long endTimestamp, System.Action<Sample> addSample)
        {
            while (nextSampleIndex < internalCount)
            {
                nextSample = internalDataField[nextSampleIndex >> 11][nextSampleIndex & 2047];

                if (nextSample.Timestamp >= startTimestamp)
                { 
                    break;
                }

                nextSampleIndex++;
            }

            while (nextSampleIndex < internalCount)
            {
                nextSample = internalDataField[nextSampleIndex >> 11][nextSampleIndex & 2047];
                if (nextSample.Timestamp >= endTimestamp)
                {
                    return;
                }

                addSample(nextSample);
            
                nextSampleIndex++;
            }

            nextSample = new Sample(0, 0, DataStatusType.Missing);
            return;
        }

        public Sample PeekNextSample()
        {
            return nextSample;   
        }

        public Sample PreviousSample()
        {
            // Returns the sample just behind the cursor, which is the last one yielded or skipped;
            // at the start it returns the Missing marker.
            if (nextSampleIndex > 0)
            {
                return this[nextSampleIndex - 1];
            }

            // Indicate the end of the stream
            return new Sample(0, 0, DataStatusType.Missing);
        }

        /// <summary>
        /// Copies the first Count samples in order into the caller's arrays, which must each hold
        /// at least Count elements; with no samples the arrays are left untouched.
        /// </summary>
        public void ToArrays(ref double[] data, ref long[] time, ref DataStatusType[] status)
        {
            if (internalCount == 0)
            {
                return;
            }

            var numberOfSamples = 0;
            foreach (var sampleArray in internalDataField)
            {
                foreach (var sample in sampleArray)
                {
                    data[numberOfSamples] = sample.Value;
                    time[numberOfSamples] = sample.Timestamp;
                    status[numberOfSamples] = sample.Status;

                    numberOfSamples++;

                    // Stopping at Count keeps unused slots of the last chunk, and chunks kept from
                    // before a Reset, out of the copy.
                    if (numberOfSamples == internalCount)
                    {
                        return;
                    }
                }
            }
        }

        public void Reset()
        {
            nextSampleIndex = 0;
            nextSample = new Sample(0, 0, DataStatusType.Missing);
            internalCount = 0;
            currentListIndex = 0;
            currentArrayIndex = 0;
        }
    }
}
