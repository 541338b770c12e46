using System.Collections.Generic;

namespace ZenteRix.Api
{
    /// <summary>
    /// The names the user sees for the session details whose stored names are written together ("StartTime" shows as
    /// "Start Time"); other names show as they are.
    /// </summary>
    public static class WellKnownSessionPropertyDisplayNames
    {
        private static readonly Dictionary<string, string> DisplayNames = new Dictionary<string, string>
        {
            { "StartTime", "Start Time" },
            { "EndTime", "End Time" },
            { "TimeOfRecording", "Time of Recording" },
            { "SessionType", "Session Type" },
            { "FastestLap", "Fastest Lap" }
        };

        public static string GetDisplayName(string name)
        {
            return name != null && DisplayNames.TryGetValue(name, out var displayName) ? displayName : name;
        }
    }
}
