using System;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Session data items of a local file (SessionAttribute...Value tables and SessionDataItem for
    /// binary values), stored for the whole session.
    /// </summary>
    internal class SqliteSessionItemsDal : SqliteAttributeItemsDal<SessionDataItem>
    {
        public SqliteSessionItemsDal(ConnectionContextBase connectionContext)
            : base(connectionContext, "SessionAttribute", "SessionDataItem", false, false)
        {
        }

        protected override int? SelectorOf(SessionDataItem item) => null;

        protected override SessionDataItem CreateItem(string name, object value, int sessionId, int selector, Guid? binaryGuid, string description, string units, string format)
        {
            return binaryGuid.HasValue
                ? new SessionDataItem(name, sessionId, binaryGuid.Value)
                : new SessionDataItem(name, value) { SessionId = sessionId };
        }
    }
}
