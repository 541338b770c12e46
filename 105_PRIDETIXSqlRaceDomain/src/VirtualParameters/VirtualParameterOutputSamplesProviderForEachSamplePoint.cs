using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Evaluates the function at every timestamp at which any source has a sample.
    /// </summary>
    internal sealed class VirtualParameterOutputSamplesProviderForEachSamplePoint : VirtualParameterOutputSamplesProviderBase
    {
        public VirtualParameterOutputSamplesProviderForEachSamplePoint(IVirtualTemplate compiledFunction, ISampleArrayFactory sampleArrayFactory,
            string parameterIdentifier, string functionSourceCode)
            : base(compiledFunction, sampleArrayFactory, parameterIdentifier, functionSourceCode)
        {
        }

        protected override IEnumerable<long> GetOutputTimestamps(IReadOnlyList<SourceSamples> sources)
        {
            // Every source time appears once, ascending. For {10, 20} and {15, 20} this gives 10,
            // 15, 20, and the base skips 10 because the second source has no value there yet.
            return sources.SelectMany(x => x.Timestamps).Distinct().OrderBy(x => x);
        }
    }
}
