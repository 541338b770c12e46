using Xunit;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Helpers;
using ZenteRix.Plugins.HistogramDisplay.Model;

namespace ZenteRix.Tests.P043
{
    public class HistogramHelperTests
    {
        // Three bins holding 2 s, 3 s and 5 s of a 10 s sample set. The spectral y axis is scaled to the fullest bin,
        // the cumulative one to the running total in the last bin; times show in seconds, percentages as they are.
        // (The binning itself, Histogram.Refresh, lives in a class that holds a WPF colour and cannot load here.)
        [Fact]
        public void YAxisCeilingFollowsSpectralAndCumulativeBins()
        {
            var bins = new[]
            {
                new HistogramBin { Absolute = 2e9, Percentage = 20, AggregatedAbsolute = 2e9, AggregatedPercentage = 20 },
                new HistogramBin { Absolute = 3e9, Percentage = 30, AggregatedAbsolute = 5e9, AggregatedPercentage = 50 },
                new HistogramBin { Absolute = 5e9, Percentage = 50, AggregatedAbsolute = 10e9, AggregatedPercentage = 100 },
            };

            Assert.Equal(5, HistogramHelper.CalculateYMax(bins, HistogramDisplayMode.Spectral, false, false));
            Assert.Equal(10, HistogramHelper.CalculateYMax(bins, HistogramDisplayMode.Cumulative, false, false));
            Assert.Equal(50, HistogramHelper.CalculateYMax(bins, HistogramDisplayMode.Spectral, false, true));
            Assert.Equal(100, HistogramHelper.CalculateYMax(bins, HistogramDisplayMode.Cumulative, false, true));
        }
    }
}
