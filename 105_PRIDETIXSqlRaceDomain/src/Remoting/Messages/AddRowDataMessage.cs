using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps a data message to be sent between a Data Recorder and a SqlRace database
    /// </summary>
    internal class AddRowDataMessage : MessageBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRowDataMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The id of the session</param>
        /// <param name="connectionString">Session connection string</param>
        /// <param name="timeStamp">The TimeStamp</param>
        /// <param name="channels">Array containing ids of channels</param>
        /// <param name="data">An array of the data objects</param>
        public AddRowDataMessage(SessionKey sessionKey,
                                 string connectionString,
                                 long timeStamp, IReadOnlyList<uint> channels, byte[] data
            )
            : base(MessageEntityType.AddRowDataMessage, sessionKey)
        {
            // Unlike the single-channel messages, this one carries the database connection string
            // along with the data.
            ConnectionString = connectionString;
            Data = data;
            TimeStamp = timeStamp;
            // The list of channels is stored as given; nothing checks it against the size of Data.
            Channels = channels;
        }

        #endregion

        #region Exposed Methods

        /// <summary>
        /// The channel ids whose values share the single TimeStamp of this row.
        /// </summary>
        public IReadOnlyList<uint> Channels { get; private set; }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the time stamp.
        /// </summary>
        /// <value>
        /// The time stamp.
        /// </value>
        public long TimeStamp { get; private set; }

        #endregion
    }
}
