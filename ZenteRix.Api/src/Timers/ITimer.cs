using System;

namespace ZenteRix.Api.Timers
{
    /// <summary>
    /// A timer that raises <see cref="Elapsed"/> once an interval while it is enabled.
    /// </summary>
    public interface ITimer : IDisposable
    {
        event EventHandler<TimerEventArgs> Elapsed;

        bool Enabled { get; set; }
    }
}
