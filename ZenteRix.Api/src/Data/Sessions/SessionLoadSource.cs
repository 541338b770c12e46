namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Where a recorder's session is loaded from: what the recorder stored, or the line it monitors live.
    /// </summary>
    public enum SessionLoadSource
    {
        Recorder,
        Line
    }
}
