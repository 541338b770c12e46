using System;
using System.Collections.Generic;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    /// <summary>
    /// Laps are the same when their identifiers are, whichever lap object stands for them.
    /// </summary>
    internal sealed class LapIdentifierEqualityComparer : IEqualityComparer<ILap>
    {
        public bool Equals(ILap x, ILap y)
        {
            return string.Equals(x?.Identifier, y?.Identifier, StringComparison.Ordinal);
        }

        public int GetHashCode(ILap lap)
        {
            return lap.Identifier?.GetHashCode(StringComparison.Ordinal) ?? 0;
        }
    }
}
