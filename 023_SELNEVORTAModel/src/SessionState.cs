namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// State of a session as the service reports it; written in JSON as the camel-cased name
    /// ("none", "live", "stopped").
    /// </summary>
    public enum SessionState
    {
        NONE,
        LIVE,
        STOPPED
    }
}
