/*
 * Handles drawn over a distribution range. UpdateExtents takes a minimum and maximum, Update takes
 * the border, Draw paints in a given colour, and Reset and IsValid expose the state.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IParameterDistributionHandles
    {
        bool IsValid { get; }

        void Draw(IGraphics graphics, AtlasColor color);
        void Update(IBorderExtents border);
        void Reset();
        void UpdateExtents(double distributionMin, double distributionMax);
    }
}
