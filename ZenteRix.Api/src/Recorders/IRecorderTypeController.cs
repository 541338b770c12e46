using System.Collections.Generic;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// The recorders of one kind.
    /// </summary>
    public interface IRecorderTypeController
    {
        IEnumerable<IRecorder> Recorders { get; }
    }
}
