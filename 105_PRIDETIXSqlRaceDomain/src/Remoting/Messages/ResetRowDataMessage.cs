using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Asks the server to reset the row data of one channel of a session.
    /// </summary>
    internal class ResetRowDataMessage : MessageBase
    {
        public ResetRowDataMessage(SessionKey sessionKey, string connectionString, uint channelId)
            : base(MessageEntityType.ResetRowDataMessage, sessionKey)
        {
            ConnectionString = connectionString;
            ChannelId = channelId;
        }

        public string ConnectionString { get; }

        public uint ChannelId { get; }
    }
}
