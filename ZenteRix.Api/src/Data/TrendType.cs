namespace ZenteRix.Api.Data
{
    /// <summary>
    /// The trend a parameter's trace shows in place of its samples: none, or its end-of-straight value of each lap.
    /// </summary>
    public enum TrendType
    {
        None,

        /// <summary>
        /// The parameter's value at the end of the main straight, one a lap.
        /// </summary>
        EndOfStraight,

        /// <summary>
        /// The same as <see cref="EndOfStraight"/>, under the name of its statistics.
        /// </summary>
        EosStatistics = EndOfStraight,

        /// <summary>
        /// A trend the display does not know; no data is requested for it.
        /// </summary>
        Unknown
    }
}
