/*
 * Byte codes 0 to 4 for a lap trigger source, of the same byte type as the TriggerSource field on
 * lap records.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    internal static class LapTriggerConstants
    {
        public const byte PitStraight = 0;
        public const byte PitLane = 1;
        public const byte Default = 2;
        public const byte Start = 3;
        public const byte End = 4;
    }
}
