/*
 * Compile-time constants shared across the library: program and manufacturer display names, a
 * marker value for an unknown team id, and the file name of a .pul unlock list.
 */
namespace PRIDETIX.SqlRace.Common
{
    internal static class Globals
    {
        public const string SqlRaceProgramName = "SQLRace";
        public const string SystemMonitorProgramName = "System Monitor";
        public const string Atlas10ProgramName = "Atlas10";
        public const string MatManufacturerName = "Contoso Analytics";
        public const string PridetixManufacturerName = "Fabrikam Devices";
        public const uint UnknownTeamId = 0xFFFF;
        public const string FiaUnlockListPulFileName = "FIA_Unlock_List.pul";
    }
}
