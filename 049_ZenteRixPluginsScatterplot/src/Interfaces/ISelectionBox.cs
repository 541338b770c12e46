using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// When a plot has multiple data points at one domain point (visually overlap), the scatterplot uses a "selection box"
    /// to allow multi-point selection.
    /// </summary>
    /// <remarks>The resulting data is in WPF coords, not graphics conversion coords.</remarks>
    public interface ISelectionBox
    {
        /// <summary>
        /// Return the covered rectangle
        /// </summary>
        RectangleF Rectangle { get; }
    }
}
