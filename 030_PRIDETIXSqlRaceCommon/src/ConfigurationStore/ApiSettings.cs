namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Provides shared api settings.
    /// </summary>
    internal class ApiSettings
    {
        /// <summary>
        /// The encryption key..
        /// </summary>
        public const string EncryptionKey = "<api-settings-encryption-key>";

        /// <summary>
        /// The type name.
        /// </summary>
        public const string Name = "APIOptions";

        /// <summary>
        /// The key for Resolve without app name enabled.
        /// </summary>
        public const string ResolveWithoutAppNameEnabled = "ResolveWithoutAppNameEnabled";

        /// <summary>
        /// The key for the minimum lap time.
        /// </summary>
        public const string WidebandMinLapTimeKey = "WidebandMinLapTime";

        /// <summary>
        /// Controls whether to delete live sessions from the SQLite live session database
        /// after the interpolation finishes.
        /// </summary>
        public const string SQLiteDeleteLiveSessionOnClose = "SQLiteDeleteLiveSessionOnClose";

        /// <summary>
        /// Provides a mechanism to override the SQLite database used to store live sessions.
        /// </summary>
        public const string SQLiteLiveSessionDbPath = "SQLiteLiveSessionDbPath";
            
        /// <summary>
        /// The amount of time in milliseconds that the API client will wait to acquire an <see cref="FunctionExecutionToken"/> before timing out.
        /// </summary>
        public const string AcquireFunctionExecutionTokenTimeoutMs = "AcquireFunctionExecutionTokenTimeoutMs";
    }
}
