/*
 * Builds a tab-separated text table from one or more histograms and puts it on the clipboard
 * through the injected clipboard service. The first row holds the bin edges, taken from the first
 * histogram only. They are formatted by the parameter controller when one is given, otherwise as
 * invariant-culture number text, with all whitespace removed. Each histogram then adds one row of
 * percentages, chosen by the display mode. If the list is empty or the first histogram has no bin
 * list, nothing is copied.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Model.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Services
{
    internal class HistogramCopyToClipboardService : IHistogramCopyToClipboardService
    {
        private readonly IClipboardService clipboardService;

        public HistogramCopyToClipboardService(IClipboardService clipboardService)
        {
            this.clipboardService = clipboardService;
        }

        public void Copy(IList<IHistogram> histograms, HistogramDisplayMode displayMode, IParameterController parameterController, int binsCount)
        {
            // An empty list makes FirstOrDefault return null, so the method ends here and the
            // clipboard is left as it was.
            var bins = histograms.FirstOrDefault()?.Bins;
            if (bins == null)
            {
                return;
            }
            
            var sb = new StringBuilder();
            // One more cell than bins: three bins 0–10, 10–20 and 20–30 give cells 0, 10 and 20
            // from the lower edges and 30 from the last upper edge.
            var edgeCells = new string[binsCount + 1];

            var edgeIndex = 0;
            foreach (var edge in bins.Select(bin => bin.LowerEdge))
            {
                edgeCells[edgeIndex++] = parameterController != null
                    ? parameterController.FormatValue(edge).RemoveWhitespace()
                    : edge.ToString(CultureInfo.InvariantCulture).RemoveWhitespace();
            }

            edgeCells[binsCount] = parameterController != null
                ? parameterController.FormatValue(bins[bins.Count - 1].UpperEdge)
                    .RemoveWhitespace()
                : bins[bins.Count - 1].UpperEdge.ToString(CultureInfo.InvariantCulture).RemoveWhitespace();

            sb.AppendLine(string.Join("\t", edgeCells));

            foreach (var histogram in histograms.Select(h => h.Bins))
            {
                var percentageCells = new string[histogram.Count];
                var percentageIndex = 0;
                foreach (var bin in histogram)
                {
                    // Spectral mode copies each bin's own percentage; cumulative mode copies the
                    // aggregated one.
                    var percentage = displayMode == HistogramDisplayMode.Spectral
                        ? bin.Percentage
                        : bin.AggregatedPercentage;
                    percentageCells[percentageIndex++] = percentage + "%";
                }

                sb.AppendLine(string.Join("\t", percentageCells));
            }

            clipboardService.CopyToClipboard(sb.ToString());
        }
    }
}
