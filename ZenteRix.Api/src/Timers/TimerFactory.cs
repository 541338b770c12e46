using System;

namespace ZenteRix.Api.Timers
{
    public sealed class TimerFactory : ITimerFactory
    {
        public ITimer Create(long intervalNanoseconds, bool enabled)
        {
            // Nanoseconds become 100 ns ticks, truncated. For example, 1,000,050 ns gives 10,000
            // ticks, which is 1 ms.
            return new Timer(TimeSpan.FromTicks(intervalNanoseconds / 100), enabled);
        }
    }
}
