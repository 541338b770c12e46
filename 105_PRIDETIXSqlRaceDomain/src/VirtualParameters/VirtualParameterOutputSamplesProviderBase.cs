using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Runs the compiled function at each output timestamp, passing each source's value at or
    /// before that time in source order; timestamps before a source's first sample give no output.
    /// Subclasses choose the output timestamps.
    /// </summary>
    internal abstract class VirtualParameterOutputSamplesProviderBase : IOutputSamplesProvider
    {
        private readonly IVirtualTemplate compiledFunction;
        private readonly ISampleArrayFactory sampleArrayFactory;
        private readonly string parameterIdentifier;
        private readonly string functionSourceCode;

        protected VirtualParameterOutputSamplesProviderBase(IVirtualTemplate compiledFunction, ISampleArrayFactory sampleArrayFactory,
            string parameterIdentifier, string functionSourceCode)
        {
            this.compiledFunction = compiledFunction;
            this.sampleArrayFactory = sampleArrayFactory;
            this.parameterIdentifier = parameterIdentifier;
            this.functionSourceCode = functionSourceCode;
        }

        /// <summary>
        /// Output runs forward in time, except for GetPrevious requests, which run backward. The
        /// converter and offset apply to the function's result.
        /// </summary>
        public ISampleCollection GetOutputSamples(List<KeyValuePair<string, ISampleCollection>> samplesOfMultipleSourceParameters,
            ConversionBase converter, bool isLimitedByTimeRange, RequestType requestType, int requestedNumberOfSamples,
            double parameterOffset, BitMasker bitMasker)
        {
            // Each source is copied and sorted once per call. Its position in this list is its
            // index in dataValues, which is the order the function receives its inputs.
            var sources = samplesOfMultipleSourceParameters.Select(x => new SourceSamples(x.Value)).ToList();
            // Evaluated once here, so the subclass's sequence is not enumerated twice.
            var timestamps = GetOutputTimestamps(sources).ToList();
            if (requestType == RequestType.GetPrevious)
            {
                // Reversal changes only the evaluation and output order. The value at each
                // timestamp is the same either way.
                timestamps.Reverse();
            }

            var output = sampleArrayFactory.CreateSampleArrayPooled();
            // One buffer is reused and overwritten for every timestamp, so the function receives
            // the same array on each call.
            var dataValues = new double[sources.Count];
            foreach (var timestamp in timestamps)
            {
                // A timestamp is skipped when any source has no sample at or before it. With
                // sources starting at 100 and 250, nothing is output before 250. A source with no
                // samples at all means no output.
                if (!TryGetValuesAtOrBefore(sources, timestamp, dataValues))
                {
                    continue;
                }

                double value;
                try
                {
                    // Any exception is rethrown with the parameter identifier, the timestamp and
                    // the function text.
                    value = compiledFunction.GetValue(timestamp, dataValues);
                }
                catch (Exception ex)
                {
                    throw new VirtualParameterException($"Virtual parameter [{parameterIdentifier}] failed at {timestamp}: {functionSourceCode}", ex);
                }

                // With no converter, the raw result is output and parameterOffset is ignored.
                if (converter != null)
                {
                    value = DataSegmentBase.CalculateValue(value, converter, parameterOffset);
                }

                // Every output sample is marked DataStatusType.Sample.
                output.Add(value, timestamp, DataStatusType.Sample);
            }

            return output;
        }

        /// <summary>
        /// Ascending, distinct timestamps at which the function is evaluated.
        /// </summary>
        protected abstract IEnumerable<long> GetOutputTimestamps(IReadOnlyList<SourceSamples> sources);

        private static bool TryGetValuesAtOrBefore(IReadOnlyList<SourceSamples> sources, long timestamp, double[] dataValues)
        {
            for (var i = 0; i < sources.Count; i++)
            {
                // Returning early leaves later slots holding the previous timestamp's values. This
                // is harmless because that timestamp is skipped.
                if (!sources[i].TryGetValueAtOrBefore(timestamp, out dataValues[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// One source's samples sorted by time, whatever direction they were read in.
        /// </summary>
        protected sealed class SourceSamples
        {
            public SourceSamples(ISampleCollection samples)
            {
                var count = (int)samples.Count;
                Timestamps = new long[count];
                Values = new double[count];
                for (var i = 0; i < count; i++)
                {
                    Timestamps[i] = samples[i].Timestamp;
                    Values[i] = samples[i].Value;
                }

                // Values are sorted alongside Timestamps. For equal timestamps, the sort leaves
                // the order of their values undefined.
                Array.Sort(Timestamps, Values);
            }

            public long[] Timestamps { get; }

            public double[] Values { get; }

            public bool TryGetValueAtOrBefore(long timestamp, out double value)
            {
                // When not found, BinarySearch returns the complement of the next larger index.
                // One less is the last earlier sample. For {10, 20, 30}, searching 25 gives ~2, so
                // index 1 (time 20). Searching 5 gives ~0, so index -1, and there is no value.
                var index = Array.BinarySearch(Timestamps, timestamp);
                if (index < 0)
                {
                    index = ~index - 1;
                }

                value = index >= 0 ? Values[index] : double.NaN;
                return index >= 0;
            }
        }
    }
}
