using System.Collections.Generic;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Client.Platform.AxisMapping
{
    public sealed class XAxisMappingInput : IXAxisMappingInput
    {
        /// <summary>
        /// Holds the given arrays and dictionary by reference; changes the caller makes to them
        /// later show through here.
        /// </summary>
        public XAxisMappingInput(long[] timestamps, IReadOnlyDictionary<string, double[]> aliasedSamples, bool shouldOffsetToZero, long startTime)
        {
            Timestamps = timestamps;
            AliasedSamples = aliasedSamples;
            ShouldOffsetToZero = shouldOffsetToZero;
            StartTime = startTime;
        }

        public long[] Timestamps { get; }

        public IReadOnlyDictionary<string, double[]> AliasedSamples { get; }

        public bool ShouldOffsetToZero { get; }

        public long StartTime { get; }
    }
}
