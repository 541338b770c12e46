/*
 * Limits item with Update from a measurement, border extents and parameter details, and a Draw
 * method.
 */
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ILimits
    {
        void Draw(IGraphics graphics);

        void Update(IGraphicsMeasurement measurement, IBorderExtents border, IParameterDetails details);
    }
}
