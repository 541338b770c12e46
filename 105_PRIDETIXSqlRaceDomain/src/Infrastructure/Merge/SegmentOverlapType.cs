namespace PRIDETIX.SqlRace.Domain.Infrastructure.Merge
{
    internal enum SegmentOverlapType
    {
        /// <summary>
        /// No overlap
        /// </summary>
        None = 0,

        /// <summary>
        /// Partial overlap
        /// </summary>
        Partial = 1,

        /// <summary>
        /// Full overlap, i.e. both segments are at same position and of same duration
        /// </summary>
        Full = 2,
    }
}
