namespace ZenteRix.Api.Work
{
    /// <summary>
    /// What a processor's filter decides for a queued item: process it, or discard it unprocessed.
    /// </summary>
    public enum ProcessorFilterResult
    {
        Process,
        Discard,

        /// <summary>
        /// The same as <see cref="Process"/>, under the name some callers use.
        /// </summary>
        Continue = Process,

        /// <summary>
        /// The same as <see cref="Discard"/>, under the name some callers use.
        /// </summary>
        Suppress = Discard
    }
}
