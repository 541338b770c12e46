namespace ZenteRix.Diagnostics;

/// <summary>
/// State of the process the watchdog watches, as the watchdog host reports it to its listeners.
/// Starting is the default, so the first change to Running is reported.
/// </summary>
public enum OtherProcessState
{
    Starting,
    Running,
    Frozen,
    Stopping,
    Exited,
    Faulted,

    /// <summary>
    /// The same state as <see cref="Exited"/>: the watchdog host reports a process that ended (killed or closed) as
    /// Exited, and its window handles it under this name.
    /// </summary>
    Terminated = Exited
}
