using System;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// Event data for a session whose PGV failed. PgvId is the u16 id that starts a row block.
    /// </summary>
    public class SessionPgvProcessingFailedEventArgs : EventArgs
    {
        public SessionPgvProcessingFailedEventArgs(string sessionKey, ushort pgvId, string errorMessage)
        {
            SessionKey = sessionKey;
            PgvId = pgvId;
            ErrorMessage = errorMessage;
        }

        public string SessionKey { get; }

        public ushort PgvId { get; }

        public string ErrorMessage { get; }
    }
}
