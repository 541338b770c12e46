using System;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// How a data request reads: NoCache reads past the data cache.
    /// </summary>
    [Flags]
    public enum DataRequestFlags
    {
        None = 0,
        NoCache = 1
    }
}
