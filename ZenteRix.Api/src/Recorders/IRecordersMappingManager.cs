using System.Collections.Generic;

namespace ZenteRix.Api.Recorders
{
    public interface IRecordersMappingManager
    {
        IEnumerable<IRecorderMappingItem> GetMappings();
    }
}
