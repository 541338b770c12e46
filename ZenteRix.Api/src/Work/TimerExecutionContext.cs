namespace ZenteRix.Api.Work
{
    /// <summary>
    /// The context a timer's work runs in: outside any context, or always (whatever state the program is in).
    /// </summary>
    public enum TimerExecutionContext
    {
        NoContext,
        AlwaysExecute
    }
}
