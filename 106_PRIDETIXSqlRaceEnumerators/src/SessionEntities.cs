/*
 * Uint flag set of session entity kinds, one bit each from bit 0 to bit 12.
 */
using System;

namespace PRIDETIX.SqlRace.Enumerators;

[Flags]
public enum SessionEntities : uint
{
    None = 0,
    Markers = 1 << 0,
    Constants = 1 << 1,
    ErrorDefinitions = 1 << 2,
    Events = 1 << 3,
    Items = 1 << 4,
    Laps = 1 << 5,
    Maps = 1 << 6,
    /// <summary>
    /// All sets every one of the 32 bits, so it also covers the members declared after it.
    /// </summary>
    All = 0xFFFFFFFF,

    // Specific entities
    LapItems = 1 << 7,
    LapConstants = 1 << 8,
    LapMaps = 1 << 9,
    LapBilinearMaps = 1 << 10,
    BilinearMaps = 1 << 11,

    // Should always be checked last
    UnlockListChecksum = 1 << 12
}
