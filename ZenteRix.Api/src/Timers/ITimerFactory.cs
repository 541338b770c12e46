namespace ZenteRix.Api.Timers
{
    public interface ITimerFactory
    {
        /// <summary>
        /// The interval is in nanoseconds; TimerFactory keeps only whole 100 ns ticks.
        /// </summary>
        ITimer Create(long intervalNanoseconds, bool enabled);
    }
}
