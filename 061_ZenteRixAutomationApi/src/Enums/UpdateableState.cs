namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Indicates the state of an updateable component running in the service.
    /// This is set on the server, and the automation should assume anything is
    /// possible.
    /// </summary>
    public enum UpdateableState
    {
        /// <summary>
        /// Set by the server, so clients must handle any of these values arriving at any time,
        /// including Faulted.
        /// </summary>
        Running,
        Paused,
        RunOnce,
        Faulted,
        Attached,
        Attaching,
        Detached,
        Detaching
    }
}
