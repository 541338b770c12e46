using System;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// How a data request reads: NoCache reads past the data cache; FillGaps fills missing samples.
    /// </summary>
    [Flags]
    public enum DataRequestFlags
    {
        None = 0,
        NoCache = 1,

        /// <summary>
        /// Samples missing from the range are filled from their neighbours.
        /// </summary>
        FillGaps = 2
    }
}
