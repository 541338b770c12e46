using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// The current time.
    /// </summary>
    public interface ITimeProvider
    {
        DateTime Now { get; }

        DateTime UtcNow { get; }
    }
}
