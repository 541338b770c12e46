using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Evaluates the function at the timestamps of the source with the most samples; the first such
    /// source wins a tie.
    /// </summary>
    internal sealed class VirtualParameterOutputSamplesProviderForHighestSampleRate : VirtualParameterOutputSamplesProviderBase
    {
        public VirtualParameterOutputSamplesProviderForHighestSampleRate(IVirtualTemplate compiledFunction, ISampleArrayFactory sampleArrayFactory,
            string parameterIdentifier, string functionSourceCode)
            : base(compiledFunction, sampleArrayFactory, parameterIdentifier, functionSourceCode)
        {
        }

        protected override IEnumerable<long> GetOutputTimestamps(IReadOnlyList<SourceSamples> sources)
        {
            var densest = sources.OrderByDescending(x => x.Timestamps.Length).FirstOrDefault();
            return densest?.Timestamps ?? Array.Empty<long>();
        }
    }
}
