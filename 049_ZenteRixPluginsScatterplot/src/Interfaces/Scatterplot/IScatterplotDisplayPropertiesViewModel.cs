using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// View model interface for the scatterplot display properties
    /// </summary>
    internal interface IScatterplotDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        /// <summary>
        /// The settings differ a bit for adaptive vs fixed modes
        /// </summary>
        int CustomGridSize { get; set; }

        /// <summary>
        /// The data point mode for drawing individual datapoints
        /// </summary>
        ScatterplotDataPointMode DataPointMode { get; set; }

        /// <summary>
        /// Set the display size to fixed: define the desired fixed frequency.
        /// </summary>
        double FixedFrequencyHertz { get; set; }

        /// <summary>
        /// Set the display size to fixed: define the desired fixed count.
        /// </summary>
        int FixedSampleCount { get; set; }

        /// <summary>
        /// Whether the grid should be shown
        /// </summary>
        GridLines GridLines { get; set; }

        /// <summary>
        /// The size of the grid in dataspace
        /// </summary>
        GridSize GridSize { get; set; }

        /// <summary>
        /// The draw style for lines between datapoints
        /// </summary>
        ScatterplotDrawStyle PrimaryDrawStyle { get; set; }
    }
}
