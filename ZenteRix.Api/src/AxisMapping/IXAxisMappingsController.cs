using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x axis mappings in use, taken from the workbook.
    /// </summary>
    public interface IXAxisMappingsController
    {
        void LoadMappingsFromModel(IEnumerable<XAxisMapping> mappings);

        /// <summary>
        /// The mapping displays use when they choose none.
        /// </summary>
        IXAxisMappingAdapter DefaultXAxisMapping { get; }

        /// <summary>
        /// The mappings of the workbook, the default one first.
        /// </summary>
        IReadOnlyList<IXAxisMappingAdapter> XAxisMappings { get; }

        /// <summary>
        /// The mapping after the one given in <see cref="XAxisMappings"/>, the first after the last; the first when the one
        /// given is not among them.
        /// </summary>
        IXAxisMappingAdapter GetNextXAxisMapping(IXAxisMappingAdapter xAxisMapping);

        /// <summary>
        /// The mapping applied to the set.
        /// </summary>
        IXAxisMappingInstance GetXAxisMappingInstanceFor(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController);
    }
}
