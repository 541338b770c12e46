namespace ZenteRix.Api.Data.Sessions
{
    public enum SessionState
    {
        RecordingLive = 0,
        Historical = 2,

        /// <summary>
        /// The same state as <see cref="RecordingLive"/>, under the name some callers use.
        /// </summary>
        Live = RecordingLive
    }
}
