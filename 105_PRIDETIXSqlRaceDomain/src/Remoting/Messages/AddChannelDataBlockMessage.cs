using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps a data message to be sent between a Data Recorder and a SqlRace database
    /// </summary>
    internal class AddChannelDataBlockMessage : MessageBase
    {
        #region Fields

        /// <summary>
        /// Identifies which channel in the session the block belongs to.
        /// </summary>
        private readonly uint channelId;
        private readonly ChannelDataBlock channelDataBlock;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddChannelDataBlockMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The id of the session</param>
        /// <param name="channelId">The Id of the channel</param>
        /// <param name="channelDataBlock">The data values blocks of the channel</param>
        public AddChannelDataBlockMessage(SessionKey sessionKey,
                                          uint channelId, ChannelDataBlock channelDataBlock
            )
            : base(MessageEntityType.AddChannelDataBlockMessage, sessionKey)
        {
            // Both values are stored as given, with no null or range checks.
            this.channelId = channelId;
            // The block reference is kept, not copied, so later changes to the block show through
            // this message.
            this.channelDataBlock = channelDataBlock;
        }

        #endregion

        #region Exposed Methods

        /// <summary>
        /// Gets the channel data block.
        /// </summary>
        public ChannelDataBlock ChannelDataBlock
        {
            get { return channelDataBlock; }
        }


        /// <summary>
        /// Gets the id of the channel.
        /// </summary>
        public uint ChannelId
        {
            get { return channelId; }
        }

        #endregion
    }
}
