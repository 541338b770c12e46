using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Adds a single scalar data to a channel in the database.
    /// </summary>
    internal class AddScalarDataMessage : MessageBase
    {
        /// <summary>
        /// One channel id plus one raw value buffer; there is no timestamp field.
        /// </summary>
        public AddScalarDataMessage(SessionKey sessionKey, uint channelId, byte[] data) : base(MessageEntityType.AddScalarParameterDataMessage, sessionKey)
        {
            Data = data;
            ChannelId = channelId;
        }

        public uint ChannelId { get; private set; }

        public byte[] Data { get; private set; }
    }
}
