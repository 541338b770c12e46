/*
 * String keys for session detail entries, grouped by blank lines; every value matches its
 * identifier except DataSourceName.
 */
namespace ZenteRix.Automation.Api.Constants
{
    public static class WellKnownSessionDetailNames
    {
        public const string AssociateGroup = "AssociateGroup";
        public const string FileSessionPath = "FileSessionPath";
        public const string FunctionsSessionKey = "FunctionsSessionKey";
        /// <summary>
        /// The identifier and value differ here: DataSourceName holds "FriendlyName", so any entry
        /// read or written by this constant is stored under FriendlyName.
        /// </summary>
        public const string DataSourceName = "FriendlyName";
        public const string DataSourceRoot = "DataSourceRoot";
        public const string StateText = "StateText";
        public const string TimeOfRecording = "TimeOfRecording";

        public const string SessionType = "SessionType";

        /// <summary>
        /// Identifier and Key have distinct values, so a lookup under one never finds an entry
        /// stored under the other.
        /// </summary>
        public const string Identifier = "Identifier";
        public const string Key = "Key";
        public const string MinimumVersionToRead = "MinimumVersionToRead";
        public const string Associates = "Associates";

        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        public const string ConnectionString = "ConnectionString";
        public const string LapCount = "LapCount";
        public const string State = "State";
        public const string VersionUsedToRecord = "VersionUsedToRecord";
    }
}
