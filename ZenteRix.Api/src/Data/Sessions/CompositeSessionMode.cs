namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Whether the sessions of a composite session are laid over one another or joined end to end.
    /// </summary>
    public enum CompositeSessionMode
    {
        Overlaid,
        Joined,

        /// <summary>
        /// The composite session is used for analysis (shown with its set).
        /// </summary>
        UseForAnalysis,

        /// <summary>
        /// The composite session is kept only to compute from.
        /// </summary>
        Compute
    }
}
