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
        Invalidated,

        /// <summary>
        /// The caller asked no renderer to draw, as its data was not valid to draw.
        /// </summary>
        None,

        // The waveform display's names: a redraw not performed is asked for again; a disposed
        // scene has no context to draw in; a redraw with no session to draw failed.
        NotPerformed = Invalidated,
        ContextInvalid = Shutdown,
        InvalidationFailed = Error
    }
}
