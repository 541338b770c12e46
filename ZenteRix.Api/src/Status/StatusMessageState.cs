namespace ZenteRix.Api.Status
{
    /// <summary>
    /// The kind of a status message, which the status bar shows by colour.
    /// </summary>
    public enum StatusMessageState
    {
        Ready,
        Ok,
        Good,
        Success,
        Info,
        Information,
        InProcess,
        InProgress,
        Busy,
        Warning,
        Error,
        Failure,
        Critical
    }
}
