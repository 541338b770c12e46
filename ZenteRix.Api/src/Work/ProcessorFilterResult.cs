namespace ZenteRix.Api.Work
{
    /// <summary>
    /// What a processor's filter decides for a queued item: process it, or discard it unprocessed.
    /// </summary>
    public enum ProcessorFilterResult
    {
        Process,
        Discard
    }
}
