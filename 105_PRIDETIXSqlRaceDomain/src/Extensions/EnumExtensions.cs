/*
 * Tests whether every bit of a flag is set in a value. Because the test is value AND flag equals
 * flag, a flag of 0 is always reported as present.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public static class EnumExtensions
    {
        public static bool HasBitFlag(this DataStatusType value, DataStatusType flag)
        {
            return ((ushort)value & (ushort)flag) == (ushort)flag;
        }

        public static bool HasBitFlag(this SampleModeType value, SampleModeType flag)
        {
            return (value & flag) == flag;
        }
    }
}
