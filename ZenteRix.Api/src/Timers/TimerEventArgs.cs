using System;

namespace ZenteRix.Api.Timers
{
    /// <summary>
    /// The time a timer's interval elapsed.
    /// </summary>
    public sealed class TimerEventArgs : EventArgs
    {
        public TimerEventArgs(DateTime signalTime)
        {
            SignalTime = signalTime;
        }

        public DateTime SignalTime { get; }
    }
}
