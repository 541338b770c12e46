namespace ZenteRix.Api.Work
{
    /// <summary>
    /// What a processor's filter decides for a queued item: process it, discard it unprocessed, or keep it queued.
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
        Suppress = Discard,
        /// <summary>
        /// The same as <see cref="Process"/>, under the name some callers use.
        /// </summary>
        Accept = Process,
        /// <summary>
        /// The same as <see cref="Process"/> (the filter lets the item through), under the name some callers use.
        /// </summary>
        DoNotFilter = Process,
        /// <summary>
        /// The same as <see cref="Discard"/> (the filter takes the item out), under the name some callers use.
        /// </summary>
        FilterAndDiscard = Discard,
        /// <summary>
        /// The same as <see cref="Discard"/> (the item is not processed), under the name some callers use.
        /// </summary>
        Cancel = Discard,

        /// <summary>
        /// Keep the item in the queue and offer it again on the next processing.
        /// </summary>
        Requeue,

        /// <summary>
        /// Keep the item in the queue until a frame is ready (offered again on the next processing, as <see cref="Requeue"/>).
        /// </summary>
        FramePending,

        /// <summary>
        /// Discard the item and the processor's other items still queued.
        /// </summary>
        ClearPending
    }
}
