namespace ZenteRix.Api.Data
{
    /// <summary>
    /// The way a search through a session's times goes: back (Left) or on (Right).
    /// </summary>
    public enum PanningDirection
    {
        Left,
        Right,

        /// <summary>
        /// The same as <see cref="Right"/> (later in time), under the name some callers use.
        /// </summary>
        Forwards = Right,

        /// <summary>
        /// The same as <see cref="Right"/>, under the name some callers use.
        /// </summary>
        Forward = Right
    }
}
