namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A factory for creating scatterplot sample sets.
    /// </summary>
    internal interface IScatterplotDisplaySetFactory
    {
        /// <summary>
        /// Create an IScatterplotDisplaySet
        /// </summary>
        /// <returns>A new IScatterplotDisplaySet</returns>
        IScatterplotDisplaySet Create();
    }
}
