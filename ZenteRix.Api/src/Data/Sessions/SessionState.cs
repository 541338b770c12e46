namespace ZenteRix.Api.Data.Sessions
{
    public enum SessionState
    {
        Historical,
        RecordingLive
    }
}
