using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// A growing sample collection whose arrays are rented from the parameter value pool; Release
    /// hands them back, after which the collection is not used again.
    /// </summary>
    internal sealed class SampleArrayPooled : ISampleCollection
    {
        private const int InitialLength = 1024;

        private readonly ParameterValues values;
        private readonly AdaptableSampleOutput samples;

        public SampleArrayPooled(IParameterValueObjectPool parameterValueObjectPool, bool includeLastSample = false)
        {
            // The arrays are rented at construction, even if no sample is ever added.
            values = parameterValueObjectPool.Rent(InitialLength);
            samples = new AdaptableSampleOutput(values, includeLastSample);
        }

        public Sample this[int i] => samples[i];

        public long Count => samples.Count;

        public long LastTimestamp => samples.LastTimestamp;

        public void Add(Sample data)
        {
            samples.Add(data);
        }

        public void Add(double data, long timestamp, DataStatusType dataStatus)
        {
            samples.Add(data, timestamp, dataStatus);
        }

        public Sample PeekSampleAtOrBefore(long timestamp)
        {
            return samples.PeekSampleAtOrBefore(timestamp);
        }

        public void GetSamplesInTimeRange(long startTimestamp, long endTimestamp, Action<Sample> addSample)
        {
            samples.GetSamplesInTimeRange(startTimestamp, endTimestamp, addSample);
        }

        public Sample PeekNextSample()
        {
            return samples.PeekNextSample();
        }

        public Sample PreviousSample()
        {
            return samples.PreviousSample();
        }

        public IEnumerable<Sample> SamplesInTimeRange(long startTimestamp, long endTimestamp)
        {
            return samples.SamplesInTimeRange(startTimestamp, endTimestamp);
        }

        /// <summary>
        /// Copies the Count samples held into the arrays, which must hold at least Count values.
        /// </summary>
        public void ToArrays(double[] data, long[] time, DataStatusType[] status)
        {
            // Count is a long; this cast assumes it fits an int.
            var count = (int)samples.Count;
            Array.Copy(values.Data, data, count);
            Array.Copy(values.Timestamp, time, count);
            Array.Copy(values.DataStatus, status, count);
        }

        public void UpdateSampleStatus(int index, DataStatusType newStatus)
        {
            samples.UpdateSampleStatus(index, newStatus);
        }

        public void Release()
        {
            // Call this once and stop using the collection afterwards, since the arrays then
            // belong back to the pool.
            values.Dispose();
        }
    }
}
