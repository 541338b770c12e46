namespace ZenteRixSessionApi
{
    /// <summary>
    /// The data source from which channels or parameters can come from
    /// </summary>
    internal enum MappedDataSource : int
    {
        /// <summary>
        /// Real-time data source
        /// </summary>
        RealTime = 0,

        /// <summary>
        /// ASI dump data source
        /// </summary>
        Dump = 1,

        /// <summary>
        ///  Periodic data source
        /// </summary>
        Periodic = 2,

        /// <summary>
        /// ASI burst data source
        /// </summary>
        Burst = 3,

        /// <summary>
        /// Lap-only data source
        /// </summary>
        Lap = 4,

        /// <summary>
        /// Constant parameter data source
        /// </summary>
        Constant = 5,

        /// <summary>
        /// Unsupported data sources
        /// </summary>
        Unsupported = 100
    }
}
