namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// State of a session as the service reports it; written in JSON as the camel-cased name
    /// ("none", "live", "stopped", "complete"). The order matters: a session at
    /// <see cref="Complete"/> or later gets no more data.
    /// </summary>
    public enum SessionState
    {
        NONE,
        LIVE,
        STOPPED,
        Complete
    }
}
