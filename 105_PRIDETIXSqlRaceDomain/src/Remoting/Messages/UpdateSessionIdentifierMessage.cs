using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server to change a session's identifier; the session key travels as the message
    /// key.
    /// </summary>
    internal class UpdateSessionIdentifierMessage : MessageBase
    {
        public UpdateSessionIdentifierMessage(SessionKey sessionKey, string identifier)
            : base(MessageEntityType.UpdateSessionIdentifierMessage, sessionKey)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }
}
