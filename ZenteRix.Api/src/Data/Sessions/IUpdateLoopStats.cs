using System.Collections.Generic;

namespace ZenteRix.Api.Data.Sessions
{
    public interface IUpdateLoopStats
    {
        IUpdateableStats OverallStats { get; }

        /// <summary>
        /// One entry per registered updateable, apart from the overall stats of the whole loop.
        /// </summary>
        IReadOnlyList<IUpdateableStats> UpdateablesStats { get; }
    }
}
