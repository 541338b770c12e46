using System;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Repositories.Constants
{
    /// <summary>
    /// Lap constants of a local file, stored like constants with the lap number as the additional
    /// selector.
    /// </summary>
    internal class SqliteLapConstantsDal : SqliteAttributeItemsDal<LapConstant>
    {
        public SqliteLapConstantsDal(ConnectionContextBase connectionContext)
            : base(connectionContext, "ConstantAttribute", "ConstantDataItem", true, true)
        {
        }

        /// <summary>
        /// The lap number is stored as the selector, and CreateItem narrows it back to short.
        /// </summary>
        protected override int? SelectorOf(LapConstant item) => item.LapNumber;

        protected override LapConstant CreateItem(string name, object value, int sessionId, int selector, Guid? binaryGuid, string description, string units, string format)
        {
            // A NULL value becomes an empty byte array, so a lap constant's value is never null.
            return new LapConstant((short)selector, name, value ?? new byte[0], description, units, format)
                   {
                       SessionId = sessionId,
                       BinaryDataGuid = binaryGuid
                   };
        }
    }
}
