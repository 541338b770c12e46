namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The stage that reading the sessions of a data source has reached.
    /// </summary>
    public enum SessionProcessingStatus
    {
        LoadingFromCache,
        CalculatingSessionKeys,
        ProcessingNewSession,
        CachingStateFile,
        RemovingObsoleteCacheEntries,
        ProcessingRelatedFiles
    }
}
