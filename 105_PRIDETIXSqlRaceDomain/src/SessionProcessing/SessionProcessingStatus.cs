/*
 * Stages of session processing; the members have no explicit values, so they run from 0
 * (LoadingFromCache) to 5 (ProcessingAssociations).
 */
namespace PRIDETIX.SqlRace.Domain.SessionProcessing
{
    public enum SessionProcessingStatus
    {
        LoadingFromCache,
        CalculatingSessionKeys,
        LoadingUnprocessedSessions,
        CachingNewSessions,
        RemovingStaleCacheEntries,
        ProcessingAssociations
    }
}
