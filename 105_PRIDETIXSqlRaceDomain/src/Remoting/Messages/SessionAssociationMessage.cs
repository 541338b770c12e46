using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Adds, removes or clears associations of a parent session; the parent session key travels
    /// as the message key.
    /// </summary>
    internal class SessionAssociationMessage : MessageBase
    {
        public SessionAssociationMessage(SessionKey parentSessionKey, SessionKey childSessionKey, string connectionString,
            ItemActionType actionType, string associateName, int versionNumber, string associateGroup)
            : base(MessageEntityType.AssociationMessage, parentSessionKey)
        {
            ChildSessionKey = childSessionKey;
            ConnectionString = connectionString;
            ActionType = actionType;
            AssociateName = associateName;
            VersionNumber = versionNumber;
            AssociateGroup = associateGroup;
        }

        /// <summary>
        /// An action on all associations of the parent session, so no child session is named.
        /// </summary>
        public SessionAssociationMessage(SessionKey parentSessionKey, string connectionString, ItemActionType actionType)
            : this(parentSessionKey, SessionKey.Empty, connectionString, actionType, string.Empty, 0, string.Empty)
        {
        }

        public SessionKey ChildSessionKey { get; }

        public string ConnectionString { get; }

        public ItemActionType ActionType { get; }

        public string AssociateName { get; }

        public int VersionNumber { get; }

        public string AssociateGroup { get; }
    }
}
