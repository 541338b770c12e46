/*
 * Holds the string names that identify session fields. Several values differ from their constant
 * names, e.g. FastestLapTime is "FastestLap", SessionIdentifier is "Identifier" and SessionKey is
 * "SessionGUID".
 */
namespace PRIDETIX.SqlRace.Domain.Sort
{
    public class SessionFieldIdentifiers
    {
        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        public const string LapCount = "LapCount";
        public const string FastestLapTime = "FastestLap";
        public const string SessionIdentifier = "Identifier";
        public const string SessionType = "SessionType";
        public const string SessionState = "State";
        public const string SessionStartDateTime = "SessionStartDateTime";
        public const string SessionKey = "SessionGUID";
        public const string CreateDateTime = "CreateDateTime";
        public const string TimeZone = "TimeZone";
    }
}
