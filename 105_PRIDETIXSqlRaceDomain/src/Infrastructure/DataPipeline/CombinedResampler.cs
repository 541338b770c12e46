/*
 * Resamples a parameter's source samples onto the requested grid of output timestamps, yielding
 * one minimum/maximum sample per slot. For each slot, the data's combined sampler collects the
 * source samples between that timestamp and the next one. If the slot gets no samples, a value is
 * interpolated from the neighbouring source samples instead. The source samples are cleared once
 * every slot is filled.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal class CombinedResampler : IDataProcessor
    {
        private readonly IInterpolater interpolater;

        public CombinedResampler(IInterpolater interpolater)
        {
            this.interpolater = interpolater;
        }

        IResampledData<MinimumMaximumSample> BuildSampleResults(IParameterData data)
        {
            return new MinimumMaximumResampledData(
                data.StartTimeStamp,
                data.RequestedNumberOfSamples,
                data.RequestedInterval,
                data.TimeRangeOfData.Value,
                data.ClientMinimumValues,
                data.ClientMaximumValues,
                data.ClientStatuses);
        }

        private MinimumMaximumSample ConvertToOutputSample(Sample sample)
        {
            // A single raw value serves as both the minimum and the maximum, so interpolated slots
            // match the shape of combined ones.
            return new MinimumMaximumSample(sample.Timestamp, sample.Value, sample.Value, sample.Status);
        }

        private ICombinedSampler GetSampler(IParameterData data)
        {
            return data.CombinedSampler;
        }

        public IParameterData ProcessData(IParameterData data)
        {
            // Without a time range there is nothing to resample, so the data is returned unchanged
            // and its source samples are kept.
            if (!data.TimeRangeOfData.HasValue)
            {
                return data;
            }
            var results = BuildSampleResults(data);
            var sourceSamples = data.SourceSamples;
            var sampler = GetSampler(data);

            foreach (var timestamp in results.SampleTimestamps())
            {
                // Resetting drops the previous slot's samples; without it one output would merge
                // several intervals.
                sampler.Reset();
                data.SourceSamples.GetSamplesInTimeRange(timestamp.Value, results.GetNextSampleTimestamp(timestamp.Key),
                    sampler.AddSample);
                var outputSample = sampler.Sample();
                // The slot had no source samples, so the value comes from interpolating, at the
                // slot timestamp, between the previous and next samples the source reports.
                if (outputSample.Status == SampleStatus.NoSample)
                {
                    var nextSample = sourceSamples.PeekNextSample();
                    var previousSample = sourceSamples.PreviousSample();
                    outputSample = ConvertToOutputSample(interpolater.Interpolate(previousSample, nextSample, timestamp.Value));
                }
                results.AddSampleAtIndex(outputSample, timestamp.Key); 
            }

            // Clearing happens only after the loop, because interpolation inside the loop still
            // reads the source samples.
            data.ClearSourceSamples();

            return data;
        }
    }
}
