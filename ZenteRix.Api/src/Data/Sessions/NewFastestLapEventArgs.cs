using System;
using ZenteRix.Api.Data;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A composite session has a new fastest lap.
    /// </summary>
    public sealed class NewFastestLapEventArgs : EventArgs
    {
        public NewFastestLapEventArgs(ILap fastestLap)
        {
            FastestLap = fastestLap;
        }

        public ILap FastestLap { get; }
    }
}
