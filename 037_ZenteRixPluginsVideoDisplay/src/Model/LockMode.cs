namespace ZenteRix.Plugins.VideoDisplay.Model
{
    /// <summary>
    /// How does the video player respond to events?
    /// </summary>
    internal enum LockMode
    {
        /// <summary>
        /// No Lock; events are fired normally
        /// </summary>
        Unlocked,
        /// <summary>
        /// Send, but don't react to, events
        /// </summary>
        Locked,
        /// <summary>
        /// Send events and react
        /// </summary>
        LockedPrimary
    }
}
