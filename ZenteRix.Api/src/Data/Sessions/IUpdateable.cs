using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Work that the update loop runs on each of its passes, with the time since the pass before.
    /// </summary>
    public interface IUpdateable
    {
        void Update(TimeSpan elapsedTime);
    }
}
