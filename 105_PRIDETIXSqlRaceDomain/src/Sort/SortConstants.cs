namespace PRIDETIX.SqlRace.Domain.Sort
{
    /// <summary>
    /// Constants which represent the available sort criteria for a session.
    /// </summary>
    internal class SortConstants
    {
        public const string StartTime = "StartTime";

        public const string EndTime = "EndTime";

        public const string LapCount = "LapCount";
        
        public const string FastestLapTime = "FastestLap";
        
        public const string SessionIdentifier = "Identifier";

        public const string SessionType = "SessionType";
    }
}
