using System.Collections.Generic;

namespace ZenteRix.Api.Recorders
{
    public interface IRecordersService
    {
        IEnumerable<IRecorderTypeController> RecorderTypeControllers { get; }
    }
}
