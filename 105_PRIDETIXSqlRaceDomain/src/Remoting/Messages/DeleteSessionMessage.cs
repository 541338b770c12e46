using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
  /// <summary>
  /// This class wraps a message to be sent when a session is To be deleted.
  /// </summary>
  internal class DeleteSessionMessage : MessageBase
  {
    #region Fields
    /// <summary>
    /// Held in its own field because the base message key is Guid.Empty for this message.
    /// </summary>
    private readonly SessionKey sessionKey;
    #endregion
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DeleteSessionMessage"/> class.
    /// </summary>
    /// <param name="sessionKey">The id of the session</param>
    /// <param name="senderId">The id of the sender.</param>
    public DeleteSessionMessage(SessionKey sessionKey, Guid senderId)
        : base(MessageEntityType.DeleteSession, Guid.Empty)
    {
      // The session to delete is carried only through this field and the SessionKey property.
      this.sessionKey = sessionKey;
      SenderId = senderId;
    }
    #endregion
    #region Properties

    public SessionKey SessionKey { get { return sessionKey; } }
    public Guid SenderId { get; private set; }
    #endregion
  }
}
