namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// A special interface which defines the PDA accesses which are available to the mapping functions
    /// only, the IPDA interface is not designed to be exposed at the same level as the IMapper backing store
    /// and mappers may not receive an IPDA during the general course of the PDA access.
    /// This interface is therefore a stop gap for the LEFT and right hand side of a mapping signal where
    /// by definition the mapping is setup when one of those LHS/RHS channels is being extracted from storage.
    /// If the Mapper needs to be created prior to any extraction ..(or the extraction is finished) then
    /// its simply not passed anything.
    /// </summary>
    internal interface IPdaAccessor
    {
        /// <summary>
        /// Timestamp up to which the source data is held.
        /// </summary>
        long CoverageCursor { get; }


        /// <summary>
        /// Time range of the most recently arrived data, or null if there is none.
        /// </summary>
        TimeRange? GetLeadingEdgeTimeRange();

        /// <summary>
        /// Time range of all the data, or null if there is none.
        /// </summary>
        TimeRange? GetTotalTimeRange();

        /// <summary>
        /// Limited accessor for obtaining samples for generating the mapping data on the fly.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        PdaSampleResult GetSamples(long startTime, long endTime);

        /// <summary>
        /// Sample interval of the source data.
        /// </summary>
        long GetPdaInterval();
    }
}
