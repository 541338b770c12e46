using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps a data message to be sent between a Data Recorder and a SqlRace database
    /// </summary>
    internal class AddSynchroDataMessage : MessageBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AddSynchroDataMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The id of the session</param>
        /// <param name="timeStamp">The time of the data.</param>
        /// <param name="channelId">Id of the channel</param>
        /// <param name="sequenceCount">count of data in this message - "window"</param>
        /// <param name="deltaScale">The size of the time increment between data points.</param>
        /// <param name="data">An array of the data objects</param>
        public AddSynchroDataMessage(SessionKey sessionKey,
                                     long timeStamp, uint channelId,
                                     byte sequenceCount, uint deltaScale, byte[] data
            )
            : base(MessageEntityType.AddSynchroDataMessage, sessionKey)
        {
            // Nothing is validated; for example, a DeltaScale of zero is stored unchanged.
            ChannelId = channelId;
            // A byte, so one message can hold a sequence count of at most 255.
            SequenceCount = sequenceCount;
            DeltaScale = deltaScale;
            // The array reference is kept, not copied.
            Data = data;
            // TimeStamp is the only absolute time; any later point is placed by DeltaScale
            // relative to it.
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
        /// Gets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public long TimeStamp { get; private set; }

        /// <summary>
        /// Gets the sequence count.
        /// </summary>
        /// <value>
        /// The sequence count.
        /// </value>
        public byte SequenceCount { get; private set; }

        /// <summary>
        /// Gets the delta value.
        /// </summary>
        /// <value>
        /// The delta value.
        /// </value>
        public uint DeltaScale { get; private set; }

        /// <summary>
        /// Gets the data buffer.
        /// </summary>
        public byte[] Data { get; private set; }

        #endregion
    }
}
