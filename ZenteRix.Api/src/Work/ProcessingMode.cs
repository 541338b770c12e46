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
        Sequential = Normal
    }
}
