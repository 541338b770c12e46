namespace ZenteRix.Api.Work
{
    /// <summary>
    /// How a processor's queued items are taken: Normal runs each in the order queued; Latest runs only the
    /// latest item queued since the last processing.
    /// </summary>
    public enum ProcessingMode
    {
        Normal,
        Latest,

        /// <summary>
        /// The same as <see cref="Normal"/> (in order), under the name some callers use.
        /// </summary>
        Sequential = Normal,

        /// <summary>
        /// The same as <see cref="Normal"/>, under the name some callers use.
        /// </summary>
        Default = Normal,

        /// <summary>
        /// Items whose order does not matter (run as <see cref="Normal"/>).
        /// </summary>
        NoOrder = Normal,

        /// <summary>
        /// In order, but an item that comes while the processor is still busy with an earlier one is dropped rather than
        /// waiting.
        /// </summary>
        NonBlocking,
        /// <summary>
        /// The same as <see cref="Normal"/> (each item in turn), under the name some callers use.
        /// </summary>
        Exclusively = Normal,
        /// <summary>
        /// Each item is handed to its processor as soon as it is queued, without waiting for the next processing.
        /// </summary>
        Immediately,

        /// <summary>
        /// In order, as <see cref="Normal"/>, but each item runs on the task pool rather than on the queue's own
        /// scheduler.
        /// </summary>
        TaskPool
    }
}
