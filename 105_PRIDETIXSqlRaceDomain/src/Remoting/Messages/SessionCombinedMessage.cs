using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Tells subscribers of a parent session that a child session has been combined into it.
    /// </summary>
    internal class SessionCombinedMessage : MessageBase
    {
        /// <summary>
        /// args must not be null, because its keys are read before either constructor body runs.
        /// </summary>
        public SessionCombinedMessage(SessionCombinedArgs args)
            : this(args.ParentSessionKey, args.ChildSessionKey, args.ConnectionString)
        {
        }

        /// <summary>
        /// Keyed by the parent session, not the child. The parent key is also kept as its own
        /// property.
        /// </summary>
        public SessionCombinedMessage(SessionKey parentSessionKey, SessionKey childSessionKey, string connectionString)
            : base(MessageEntityType.SessionCombinedMessage, parentSessionKey)
        {
            ParentSessionKey = parentSessionKey;
            ChildSessionKey = childSessionKey;
            ConnectionString = connectionString;
        }

        public SessionKey ParentSessionKey { get; }

        public SessionKey ChildSessionKey { get; }

        public string ConnectionString { get; }
    }
}
