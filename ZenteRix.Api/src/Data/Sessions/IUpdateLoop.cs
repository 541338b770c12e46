namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The loop that runs the program's updateables.
    /// </summary>
    public interface IUpdateLoop
    {
        IUpdateLoopStats Stats { get; }
    }
}
