namespace MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities
{
    /// <summary>
    /// Carries no timestamp or payload. The conversion handler turns it into a session-end packet.
    /// </summary>
    public class ValidatedEndOfSessionInfo : IValidatedMessageBlockInfo
    {
        public ValidatedEndOfSessionInfo(string dataSource, string sessionKey)
        {
            DataSource = dataSource;
            SessionKey = sessionKey;
        }

        public string DataSource { get; }

        public string SessionKey { get; }
    }
}
