/*
 * Combinable flags selecting which child items to load. Each value is a distinct bit, so Laps |
 * Markers is 1 + 8192 = 8193. All sets every bit.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    [Flags]
    public enum SessionChildItemsToLoad : uint
    {
        None = 0,
        Laps = 1,
        Parameters = 2,
        Channels = 4,
        Conversions = 8,
        ApplicationGroups = 16,
        Associates = 32,
        EventDefinitions = 64,
        ErrorDefinitions = 128,
        SessionItems = 256,
        LapItems = 512,
        Constants = 1024,
        Maps = 2048,
        LapMaps = 4096,
        Markers = 8192,
        All = uint.MaxValue
    }
}
