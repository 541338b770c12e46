using System;

namespace PRIDETIX.SqlRace.Common.Timers
{
    /// <summary>
    /// Passed with each <see cref="ITimer.Elapsed"/> event.
    /// </summary>
    public class TimerEventArgs : EventArgs
    {
    }
}
