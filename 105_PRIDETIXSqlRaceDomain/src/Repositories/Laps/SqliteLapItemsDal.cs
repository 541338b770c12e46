using System;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// Lap data items of a local file, stored like session data items with the lap number as the
    /// additional selector.
    /// </summary>
    internal class SqliteLapItemsDal : SqliteAttributeItemsDal<LapDataItem>
    {
        public SqliteLapItemsDal(ConnectionContextBase connectionContext)
            : base(connectionContext, "SessionAttribute", "SessionDataItem", false, true)
        {
        }

        protected override int? SelectorOf(LapDataItem item) => item.LapNumber;

        protected override LapDataItem CreateItem(string name, object value, int sessionId, int selector, Guid? binaryGuid, string description, string units, string format)
        {
            return binaryGuid.HasValue
                ? new LapDataItem((short)selector, name, sessionId, binaryGuid.Value)
                : new LapDataItem((short)selector, name, value) { SessionId = sessionId };
        }
    }
}
