/*
 * Update takes elapsed time, highlight mode, a highlight alpha byte and the selected parameter
 * ids, and returns a bool. The properties expose alpha bytes for selected and non-selected
 * parameters and a scale factor.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ITraceHighlighter
    {
        byte NonSelectedParametersAlpha { get; }
        double ScaleFactor { get; }
        byte SelectedParametersAlpha { get; }

        bool Update(TimeSpan elapsedTime, HighlightMode highlightMode, byte highlightAlpha, IEnumerable<Guid> selectedParameters);
    }
}
