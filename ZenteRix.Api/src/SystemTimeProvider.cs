using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// <see cref="ITimeProvider"/> from the system clock.
    /// </summary>
    public sealed class SystemTimeProvider : ITimeProvider
    {
        public DateTime Now => DateTime.Now;

        public DateTime UtcNow => DateTime.UtcNow;
    }
}
