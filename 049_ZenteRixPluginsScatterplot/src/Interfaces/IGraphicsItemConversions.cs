namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A simple interface for graphics items that will need conversions
    /// </summary>
    public interface IGraphicsItemConversions
    {
        /// <summary>
        /// The conversions (set once constructed)
        /// </summary>
        IGraphicsConversions Conversions { get; set; }
    }
}
