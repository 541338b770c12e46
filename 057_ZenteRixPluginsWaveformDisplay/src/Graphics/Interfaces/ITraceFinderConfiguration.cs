/*
 * Registration side of trace lookup. It takes a parameter id together with the read-only list of
 * lines drawn for it.
 */
using ZenteRix.Graphics.Api.Geometry;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ITraceFinderConfiguration
    {
        void RegisterTrace(Guid parameterId, IReadOnlyList<GraphicsLine> lines);
    }
}
