using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Evaluates the function every interval, from the earliest source sample up to the latest.
    /// </summary>
    internal sealed class VirtualParameterOutputSamplesProviderForFixedFrequency : VirtualParameterOutputSamplesProviderBase
    {
        private readonly long interval;

        public VirtualParameterOutputSamplesProviderForFixedFrequency(IVirtualTemplate compiledFunction, ISampleArrayFactory sampleArrayFactory,
            string parameterIdentifier, string functionSourceCode, long interval)
            : base(compiledFunction, sampleArrayFactory, parameterIdentifier, functionSourceCode)
        {
            // A zero or negative step would never reach the end, so the loop would not finish.
            if (interval <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(interval), interval, "The interval must be positive.");
            }

            this.interval = interval;
        }

        protected override IEnumerable<long> GetOutputTimestamps(IReadOnlyList<SourceSamples> sources)
        {
            // Empty sources are left out of the bounds. The base still skips every timestamp if
            // any source is empty.
            var populated = sources.Where(x => x.Timestamps.Length > 0).ToList();
            if (populated.Count == 0)
            {
                yield break;
            }

            var end = populated.Max(x => x.Timestamps[x.Timestamps.Length - 1]);
            // The step starts at the earliest first sample. With first samples at 100 and 130,
            // last at 390 and interval 100, this gives 100, 200, 300; 390 is not hit.
            for (var timestamp = populated.Min(x => x.Timestamps[0]); timestamp <= end; timestamp += interval)
            {
                yield return timestamp;
            }
        }
    }
}
