using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// This class signals the receipt of the last piece of data in the session.
    /// </summary>
    internal class EndDataMessage : MessageBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="EndDataMessage"/> class.
        /// </summary>
        /// <param name="sessionKey">The id of the session</param>
        public EndDataMessage(SessionKey sessionKey)
            : base(MessageEntityType.EndData, sessionKey)
        {
        }
        #endregion       
    }
}
