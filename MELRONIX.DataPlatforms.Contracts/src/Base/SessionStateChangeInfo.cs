namespace MELRONIX.DataPlatforms.Contracts.Base
{
    /// <summary>
    /// The session whose state changed.
    /// </summary>
    public class SessionStateChangeInfo
    {
        /// <summary>
        /// Neither value is checked, so nulls pass through.
        /// </summary>
        public SessionStateChangeInfo(string dataSource, string sessionKey)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
        }

        public string DataSource { get; }

        public string SessionKey { get; }
    }
}
