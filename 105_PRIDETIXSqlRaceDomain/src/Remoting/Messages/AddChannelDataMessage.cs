using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps a data message to be sent between a Data Recorder and a SqlRace database
    /// </summary>
    internal class AddChannelDataMessage : MessageBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddChannelDataMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The id of the session</param>
        /// <param name="channelId">Id of the channel</param>
        /// <param name="timeStamp">The time of the data.</param>
        /// <param name="count">Number of pieces of channel data</param>
        /// <param name="data">An array of the data objects</param>
        public AddChannelDataMessage(SessionKey sessionKey,
                                     uint channelId, long timeStamp, int count, byte[] data
                                     )
            : base(MessageEntityType.AddChannelDataMessage, sessionKey)
        {
            // Values are stored as given; nothing checks that Count matches the length of Data.
            ChannelId = channelId;
            Count = count;
            // The array reference is kept, not copied, so the caller must not reuse the buffer
            // while the message is in flight.
            Data = data;
            // The session key goes to the base message key; the other fields are carried only as
            // properties.
            TimeStamp = timeStamp;
        }

        #endregion

        #region Exposed Methods

        /// <summary>
        /// Gets the channel id.
        /// </summary>
        /// <value>
        /// The channel id.
        /// </value>
        public uint ChannelId { get; private set; }

        /// <summary>
        /// Gets the time of the data.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public long TimeStamp { get; private set; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count { get; private set; }

        /// <summary>
        /// Gets the buffer.
        /// </summary>
        /// <value>
        /// The buffer.
        /// </value>
        public byte[] Data { get; private set; }

        #endregion
    }
}
