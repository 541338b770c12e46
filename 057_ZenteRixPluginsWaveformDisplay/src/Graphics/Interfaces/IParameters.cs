/*
 * A graphics item that holds the displayed parameters and the settings that shape their drawing:
 * z-order, highlight mode, the scale factor for selected parameters, and alpha bytes (0 to 255)
 * for selected and non-selected traces.
 */
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Graphics.Api.Interfaces;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IParameters : IGraphicsItem
    {
        HighlightMode HighlightMode { get; set; }
        IReadOnlyList<IParameter> ParametersList { get; }
        ParameterZOrder ParameterZOrder { get; set; }
        double ScaleFactorForSelectedParameters { get; set; }
        byte TraceAlphaForNonSelectedParameters { get; set; }
        byte TraceAlphaForSelectedParameters { get; set; }

        /// <summary>
        /// Has the same signature as IWaveformScene.RegisterTraces. The finder configuration it
        /// receives takes a parameter id with its lines.
        /// </summary>
        void RegisterTraces(ITraceFinderConfiguration finder);
    }
}
