namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// How a recorder stores a session that is played back to it from an export.
    /// </summary>
    public enum ImportPlaybackMode
    {
        /// <summary>
        /// Each playback is recorded as a session of its own, under a key made when it is
        /// recorded, not under the key of the exported session.
        /// </summary>
        SessionRetiming = 0,
    }
}
