namespace ZenteRix.Plugins.Dashboard.Viewer.RunMonitor
{
    /// <summary>
    /// Values are not contiguous; code may persist or compare the numbers, so keep the existing
    /// ones when adding states.
    /// </summary>
    internal enum CarMonitorState
    {
        // Represents a value that is not set (eg. when the lastActive flag is evaluated, it needs an initial value)
        NotEvaluated = 0,

        // Represents a car is not active
        Inactive = 1,

        // Represents a car is active
        Active = 2,

        // Represents that a car is active, but no session is yet detected from that car
        PendingSession = 5,

        // Represents that a car is active, but no session is yet detected from that car for long enough so that we
        // think it might be broken
        OverdueSession = 6,

        // Represents that no session at all could be found on a car that is active
        MissingSession = 7,

        // Represents that we could not determine the session at which an active car should be
        UnknownPosition = 9,

        // Represents a session that is kicked out of an active car that does not belong at that time
        SessionTimeOutOfSync = 10,
    }
}
