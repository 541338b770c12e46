using System;
using ZenteRix.Api.Data;

namespace ZenteRix.Api
{
    /// <summary>
    /// A lap that has just been added to a composite session of a set.
    /// </summary>
    public interface INewLapData
    {
        Guid SetId { get; }

        Guid SessionId { get; }

        ILap Lap { get; }
    }
}
