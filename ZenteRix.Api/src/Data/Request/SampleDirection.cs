namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// Which sample to take around a time: the one at or before it, or the one after it.
    /// </summary>
    public enum SampleDirection
    {
        Previous,
        Next,

        /// <summary>
        /// The same as <see cref="Previous"/>, under the name some callers use.
        /// </summary>
        PreviousSample = Previous,

        /// <summary>
        /// The same as <see cref="Previous"/>, under the name some callers use.
        /// </summary>
        Before = Previous,

        /// <summary>
        /// The same as <see cref="Previous"/>, under the name some callers use.
        /// </summary>
        Backward = Previous,

        /// <summary>
        /// The same as <see cref="Next"/>, under the name some callers use.
        /// </summary>
        Forward = Next
    }
}
