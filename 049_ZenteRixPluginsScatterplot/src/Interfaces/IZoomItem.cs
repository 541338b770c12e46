namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A representation of the current zoom value
    /// </summary>
    public interface IZoomItem
    {
        /// <summary>
        /// The x axis maximum (can be infinity)
        /// </summary>
        double XAxisMaximum { get; }

        /// <summary>
        /// The x axis minimum
        /// </summary>
        double XAxisMinimum { get; }

        /// <summary>
        /// The y axis maximum (can be infinity)
        /// </summary>
        double YAxisMaximum { get; }

        /// <summary>
        /// The y axis minimum
        /// </summary>
        double YAxisMinimum { get; }
    }
}
