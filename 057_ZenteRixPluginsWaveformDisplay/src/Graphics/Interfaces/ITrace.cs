/*
 * One parameter's trace. Update takes a measurement, the border and the parameter's details, Draw
 * paints it, and CopyTraceLines returns its lines as a read-only list.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ITrace
    {
        IReadOnlyList<GraphicsLine> CopyTraceLines();

        void Draw(IGraphics graphics);
        void Update(IGraphicsMeasurement measurement, IBorderExtents border, IParameterDetails details);
    }
}
