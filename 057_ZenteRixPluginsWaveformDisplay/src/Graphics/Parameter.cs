/*
 * Represents one displayed parameter by pairing its limit lines and its trace around a single
 * ParameterDetails. That object holds the parameter's data, scaling and border extents. Init loads
 * data into the details, and Update gives them the current border before rebuilding the limits and
 * then the trace from them. Draw paints the limits before the trace, so the trace lands on top.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class Parameter : IParameter
    {
        public Parameter(ILimitsOffsets limitsOffsets)
        {
            this.Limits = new Limits(limitsOffsets);
        }

        // Implementation of interfaces.

        public int CalculateDisplayVerticalPixelIndex(double value) => details.CalculateDisplayVerticalPixelIndex(value);

        public void Draw(IGraphics graphics)
        {
            // Draw Limits
            this.Limits.Draw(graphics);

            // Draw Trace
            this.Trace.Draw(graphics);
        }

        public void Init(IParameterBoxedDataForDisplay parameter, IDisplayedAxisAndParameterData timebaseData, double zoomOffset,
            double zoomSize, byte traceAlpha, double scaleFactor, bool isPrinting)
            => details.Init(parameter, timebaseData, zoomOffset, zoomSize, traceAlpha, scaleFactor, isPrinting);

        /// <summary>
        /// Registers the trace's current lines with the finder, keyed by the parameter's instance
        /// id.
        /// </summary>
        public void RegisterTrace(ITraceFinderConfiguration finder)
        {
            var lines = this.Trace.CopyTraceLines();
            finder.RegisterTrace(Properties.ParameterInstanceId, lines);
        }

        public void Update(IGraphicsMeasurement measurement, IBorderExtents border)
        {
            // Only need to call Update on limits once, traces are updated on each individual trace
            // as need to determine min max etc for when the selection changes.
            details.SetBorderExtents(border);

            // The limits are rebuilt before the trace, and both receive the same details object,
            // whose border extents were just set.
            this.Limits.Update(measurement, border, details);

            this.Trace.Update(measurement, border, details);
        }

        /// <summary>
        /// Only records the border extents on the details; firstPass is not read.
        /// </summary>
        public void UpdateBorder(IBorderConfiguration border, bool firstPass)
        {
            details.SetBorderExtents(border.Extents);
        }

        public ZenteRix.Api.Core.AtlasColor Colour => details.Colour;

        public ILimits Limits { get; }

        public Models.ParameterPropertyCache.IParameterTraceProperties Properties => details.Parameter.ParameterProperties;

        /// <summary>
        /// Created once per parameter and reused across every update and draw.
        /// </summary>
        public ITrace Trace { get; } = new Trace();

        // Member variables.
        readonly IParameterDetails details = new ParameterDetails();
    }
}
