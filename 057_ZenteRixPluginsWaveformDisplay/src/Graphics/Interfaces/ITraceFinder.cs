/*
 * Looks up traces at a graphics point in the Try pattern. It returns a bool and hands back the
 * matching parameter instance identifiers through the out list.
 */
using ZenteRix.Graphics.Api.Geometry;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ITraceFinder
    {
        bool TryFindTrace(GraphicsPoint point, out IReadOnlyList<Guid> parameterInstanceIdentifiers);
    }
}
