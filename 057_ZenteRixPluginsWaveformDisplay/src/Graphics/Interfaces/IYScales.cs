/*
 * Graphics item that reports its y-scale positions as a read-only list of ints.
 */
using ZenteRix.Graphics.Api.Interfaces;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IYScales : IGraphicsItem
    {
        IReadOnlyList<int> GetYScalePositions();
    }
}
