namespace ZenteRix.Api.Data.Sessions
{
    public enum SessionState
    {
        RecordingLive = 0,

        /// <summary>
        /// A live session shown while its data server is not connected (061's LiveNotInServer).
        /// </summary>
        LiveViewNoConnection = 1,
        Historical = 2,

        /// <summary>
        /// States of the program's own (outside 061's numbers).
        /// </summary>
        Undefined = -1,
        Loading = 100,
        Loaded = 101,
        Open = 102,

        /// <summary>
        /// The same state as <see cref="RecordingLive"/>, under the name some callers use.
        /// </summary>
        Live = RecordingLive
    }
}
