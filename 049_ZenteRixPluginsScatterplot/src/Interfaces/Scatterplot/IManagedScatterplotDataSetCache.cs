namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A cache of managed scatterplot data sets that vends managed scatterplot data sets of exactly the
    /// requested size on demand.
    /// </summary>
    public interface IManagedScatterplotDataSetCache
    {
        /// <summary>
        /// Clears the cache.
        /// </summary>
        void Clear();

        /// <summary>
        /// Provides a managed scatterplot data set exactly of the desired size.
        /// </summary>
        /// <remarks>The managed data set will be returned when all its references are returned.</remarks>
        IManagedScatterplotDataSet GetManagedScatterplotDataSet(int size);
    }
}
