namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// Extended version of the Mapper interface which supports re-constructing the difference between
    /// the previous recorded timestamp in the distance mapping for the purpose of simulation of data
    /// where constant distance is applied to the timestamps from the previous timestamp
    /// </summary>
    internal interface IMapperEx
    {
        /// <summary>
        /// Time represented by the start of the mapping
        /// </summary>
        long StartTime { get; }

        /// <summary>
        /// The new timestamp for the mapping, determined from the underlying distance mapping, kept as
        /// private member data currently rather than be made part of the core mapper interface (Pending full design)
        /// </summary>
        long GetNextTimestamp();
    }
}
