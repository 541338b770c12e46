using System.Collections.Generic;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The samples an x-axis mapping maps: the times and, by alias, the values of its parameters at those times.
    /// </summary>
    public interface IXAxisMappingInput
    {
        long[] Timestamps { get; }

        IReadOnlyDictionary<string, double[]> AliasedSamples { get; }

        /// <summary>
        /// Whether the x values start at zero at <see cref="StartTime"/>.
        /// </summary>
        bool ShouldOffsetToZero { get; }

        long StartTime { get; }
    }
}
