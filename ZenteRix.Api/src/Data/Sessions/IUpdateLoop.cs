namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The loop that runs the program's updateables.
    /// </summary>
    public interface IUpdateLoop
    {
        IUpdateLoopStats Stats { get; }

        /// <summary>
        /// The updateable is run on every pass of the loop from now on, under the given name in the stats.
        /// </summary>
        void Register(IUpdateable updateable, string name);

        void Unregister(IUpdateable updateable);
    }
}
