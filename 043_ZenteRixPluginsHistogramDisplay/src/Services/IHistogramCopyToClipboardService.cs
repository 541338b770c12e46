/*
 * Copies the given histograms to the clipboard in the chosen display mode, for a primary parameter
 * controller and a bin count.
 */
using System.Collections.Generic;
using System.Reactive;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Model.Interfaces;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.HistogramDisplay.Services
{
    internal interface IHistogramCopyToClipboardService
    {
        void Copy(IList<IHistogram> histograms, HistogramDisplayMode displayMode, IParameterController parameterController, int binsCount);
    }
}
