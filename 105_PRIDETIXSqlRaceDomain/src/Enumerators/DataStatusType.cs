/*
 * Bit flags for sample status; Missing is 0, meaning no bit set, so HasFlag(Missing) is always
 * true.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Enumerators
{

    [Flags]
    public enum DataStatusType : byte
    {
        Missing =  0x0,
        Sample = 0x1,
        Default = 0x2,
        BeforeStart = 0x4,
        AfterEnd = 0x8,
        Incomplete = 0x10,
        Interpolated = 0x20,
    }
}
