namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Whether a processor's items may run at the same time: Exclusive runs one at a time, Parallel lets them
    /// overlap. CancelPrevious runs one at a time and drops the items queued before the newest one;
    /// UpdateAndInterruptUpdate drops them too and does not wait for an item still running.
    /// </summary>
    public enum ConcurrencyMode
    {
        Exclusive,
        Parallel,
        CancelPrevious,
        UpdateAndInterruptUpdate,

        /// <summary>
        /// The same as <see cref="Exclusive"/>, under the name some callers use.
        /// </summary>
        NonConcurrent = Exclusive,
        /// <summary>
        /// The same as <see cref="Exclusive"/>, under the name some callers use.
        /// </summary>
        Exclusively = Exclusive
    }
}
