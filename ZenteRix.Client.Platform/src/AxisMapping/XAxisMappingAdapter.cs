using System;
using System.Collections.Generic;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Client.Platform.AxisMapping
{
    /// <summary>
    /// A mapping of the workbook by its name, with the mapping it was made from (none for the time axis).
    /// </summary>
    public sealed class XAxisMappingAdapter : IXAxisMappingAdapter
    {
        public XAxisMappingAdapter(string name, IXAxisMapping mapping)
        {
            Name = name;
            Mapping = mapping;
        }

        public string Name { get; }

        public IXAxisMapping Mapping { get; }

        /// <summary>
        /// The mapping's input parameters; the time axis has none.
        /// </summary>
        public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs => Mapping?.ParameterInputs ?? Array.Empty<IXAxisMappingParameterInput>();
    }
}
