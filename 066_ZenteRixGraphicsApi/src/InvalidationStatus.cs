namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// States an invalidation request can report.
    /// </summary>
    public enum InvalidationStatus
    {
        InProgress,
        Complete,
        Error,
        Shutdown,
        Disabled,

        /// <summary>
        /// The renderer is already invalidated: an invalidation was running when this one was
        /// asked for, so this request was not drawn and the caller asks again if it still needs it.
        /// </summary>
        Invalidated
    }
}
