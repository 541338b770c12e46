using System.Collections.Generic;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x axis mappings in use, taken from the workbook.
    /// </summary>
    public interface IXAxisMappingsController
    {
        void LoadMappingsFromModel(IEnumerable<XAxisMapping> mappings);
    }
}
