namespace ZenteRixSessionApi
{
    /// <summary>
    /// The data sources channels or parameters can come from
    /// </summary>
    public enum DataSource : int
    {
        /// <summary>
        /// Periodic data sources
        /// </summary>
        Periodic = 0,

        /// <summary>
        /// Row data channels
        /// </summary>
        Row = 1,

        /// <summary>
        /// Synchro data channels
        /// </summary>
        Synchro = 2,

        /// <summary>
        /// Scalar parameter data source
        /// </summary>
        Scalar = 4,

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
