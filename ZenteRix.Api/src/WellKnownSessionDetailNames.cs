using System.Collections.Generic;

namespace ZenteRix.Api
{
    /// <summary>
    /// The session details every session shows (as the session browser names them), which the user cannot delete.
    /// </summary>
    public static class WellKnownSessionDetailNames
    {
        public static readonly IReadOnlyCollection<string> FixedSessionDetailNames = new HashSet<string>
        {
            "Identifier", "State", "Start Time", "End Time", "Session Type", "Time of Recording", "Key"
        };
    }
}
