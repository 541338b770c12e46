namespace ZenteRix.Api.Data.Sessions
{
    public static class SessionStateExtensions
    {
        /// <summary>
        /// Whether the state is one of a live session (recording, paused, or shown without its data server).
        /// </summary>
        public static bool IsLive(this SessionState state)
        {
            return state == SessionState.RecordingLive || state == SessionState.LiveViewNoConnection || state == SessionState.Paused;
        }
    }
}
