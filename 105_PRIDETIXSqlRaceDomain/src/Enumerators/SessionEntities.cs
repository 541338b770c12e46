/*
 * Bit flags that select kinds of session content and combine with the | operator.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Enumerators
{

    [Flags]
    public enum SessionEntities : uint
    {
        None = 0,
        Markers = 0x1,
        Constants = 0x2,
        ErrorDefinitions = 0x4,
        EventDefinitions = 0x8,
        Events = 0x10,
        Items = 0x20,
        Laps = 0x40,
        Maps = 0x80,
        /// <summary>
        /// All sets every bit, so it already includes LapItems, LapConstants and LapMaps, which are
        /// declared after it.
        /// </summary>
        All = 0xffffffff,
        LapItems = 0x100,
        LapConstants = 0x200,
        LapMaps = 0x400,
    }
}
