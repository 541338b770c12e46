using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class wraps binary data to be sent from a host to a SqlRace database, in response to a request
    /// </summary>    
    /// <remarks>Adding a string containing MessageBase into a message for passing back does not work
    /// as nested inside MessageBase the string cannot be read, so better not to pass any messages then
    /// </remarks>
    internal class DataItemGetBinaryDataMessageResponse : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataItemGetBinaryDataMessageResponse"/> class.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        /// <param name="data">The binary data.</param>
        public DataItemGetBinaryDataMessageResponse(SessionKey sessionKey, byte[] data)
            : base(MessageEntityType.DataItemGetBinaryDataMessageResponse, sessionKey)
        { Data = data;
        }

        /// <summary>
        /// Gets the binary data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; private set; }
    }
}
