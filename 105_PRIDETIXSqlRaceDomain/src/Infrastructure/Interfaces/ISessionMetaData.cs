namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Cached information about a session, tracked with a dirty flag so changes can be written
    /// back.
    /// </summary>
    internal interface ISessionMetaData
    {
        /// <summary>
        /// Set when the cached time range has been extended and not yet saved.
        /// </summary>
        bool IsSessionMetadataDirty { get; }

        int SessionId { get; }

        /// <summary>
        /// Call this once the changes have been saved.
        /// </summary>
        void ClearDirty();

        /// <summary>
        /// Returns the timerange of data in the session if any else null
        /// </summary>
        /// <returns></returns>

        TimeRange? GetSessionTimeRange();

        /// <summary>
        /// Updates the cached session with extended times based on the times supplied versus
        /// the current values. 
        /// </summary>
        /// <param name="startTime">To extend the time range backwards</param>
        /// <param name="endTime">To extend the time range forwards</param>
        void SetTimerange(long startTime, long endTime);
    }
}
