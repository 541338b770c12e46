using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Plugins.DistanceModeMapping;

namespace ZenteRix.Tests.P073
{
    public class DistanceModeMappingTests
    {
        private sealed class Input : IXAxisMappingInput
        {
            public long[] Timestamps { get; init; }

            public IReadOnlyDictionary<string, double[]> AliasedSamples { get; init; }

            public bool ShouldOffsetToZero { get; init; }

            public long StartTime { get; init; }
        }

        // Map works on its input alone; the mapping's constructor builds its WPF configuration view, which does not
        // run here, so the mapping is made without it.
        [Fact]
        public void MapReplacesASpikeAndTheDropAfterItAndOffsetsTheDistanceToTheStartTime()
        {
            var mapping = (DistanceModeMapping)RuntimeHelpers.GetUninitializedObject(typeof(DistanceModeMapping));
            var timestamps = Enumerable.Range(0, 20).Select(i => 100L + 10 * i).ToArray();
            var distance = Enumerable.Range(0, 20).Select(i => 5.0 + i).ToArray();
            distance[10] = 1000;

            var output = mapping.Map(new Input
            {
                Timestamps = timestamps,
                AliasedSamples = new Dictionary<string, double[]> { [ParameterAliases.Distance] = distance },
                ShouldOffsetToZero = true,
                StartTime = 90
            });

            // 1 metre per 10 ns from 5 at 100 ns gives 4 at the start time 90 ns: that is taken off every value.
            Assert.Equal(Enumerable.Range(1, 20).Select(i => (double)i), output.XValues.Select(v => System.Math.Round(v, 9)));
            Assert.Same(timestamps, output.Timestamps);
            Assert.Equal(20, output.EndValue, 9);
        }
    }
}
