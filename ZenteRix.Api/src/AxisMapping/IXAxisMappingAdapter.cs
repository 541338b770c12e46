using System.Collections.Generic;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// An x-axis mapping as the program lists it (by name).
    /// </summary>
    public interface IXAxisMappingAdapter
    {
        string Name { get; }

        /// <summary>
        /// The mapping's parameter inputs (none for the time mapping).
        /// </summary>
        IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; }
    }
}
