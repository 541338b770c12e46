using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IParameter
    {
        AtlasColor Colour { get; }
        
        ILimits Limits { get; }
        
        IParameterTraceProperties Properties { get; }
        
        ITrace Trace { get; }

        /// <summary>
        /// Returns index for display
        /// </summary>
        /// <param name="value">The value at this location</param>
        /// <returns>The index of the value in the display area</returns>
        int CalculateDisplayVerticalPixelIndex(double value);

        void Draw(IGraphics graphics);

        /// <summary>
        /// Registers this parameter's trace with the finder so it can be located.
        /// </summary>
        void RegisterTrace(ITraceFinderConfiguration finder);

        void Update(IGraphicsMeasurement measurement, IBorderExtents border);

        /// <summary>
        /// Reserves border space for this parameter; firstPass is passed through from the caller.
        /// </summary>
        void UpdateBorder(IBorderConfiguration border, bool firstPass);
    }
}
