using System;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Constants
{
    /// <summary>
    /// Constants of a local file (ConstantAttribute...Value tables and ConstantDataItem for binary
    /// values) with their description, units and format, stored for the whole session.
    /// </summary>
    internal class SqliteConstantsDal : SqliteAttributeItemsDal<Constant>
    {
        public SqliteConstantsDal(ConnectionContextBase connectionContext)
            : base(connectionContext, "ConstantAttribute", "ConstantDataItem", true, false)
        {
        }

        protected override int? SelectorOf(Constant item) => item.AdditionalSelector;

        protected override Constant CreateItem(string name, object value, int sessionId, int selector, Guid? binaryGuid, string description, string units, string format)
        {
            return new Constant(name, value ?? new byte[0], description, units, format)
                   {
                       SessionId = sessionId,
                       BinaryDataGuid = binaryGuid
                   };
        }
    }
}
