/*
 * Reads and writes lap constants for a session on SQL Server by handing each call to generic
 * helpers inherited from ConstantsDalBase. Reading takes two passes: plain constants are built
 * from one result set, then the same list is given to GetBinaryItems with a builder for binary
 * constants, which carry an empty value and a GUID that points at their data.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Items;
using System;
using System.Collections.Generic;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Constants
{
    internal class SqlServerLapConstantsDal : ConstantsDalBase, IItemsDal<LapConstant>
    {
        #region ctor

        public SqlServerLapConstantsDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {

        }
        #endregion

        #region IItemsDal - add remove etc.


        public void Add(LapConstant item)
        {
            Add<LapConstant>(item);
        }

        /// <summary>
        /// Each item goes through the single-item overload and so through the base Add on its own;
        /// an empty sequence does nothing.
        /// </summary>
        public void Add(IEnumerable<LapConstant> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Remove(LapConstant item)
        {
            Remove<LapConstant>(item);
        }

        public IList<LapConstant> GetItems(int sessionId)
        {
            // The first pass reads plain constants with the procedure named by
            // GetItemsProcedureName; the list is then handed to GetBinaryItems with the binary row
            // builder, and that same list is returned.
            IList<LapConstant> constants = GetItems<LapConstant>(sessionId, GetItemsProcedureName, CreateItemFromReader, true);
            GetBinaryItems(sessionId, constants, CreateBinaryItemFromReader, true);
            return constants;
        }

        public IList<LapConstant> GetItems(List<int> sessionIds)
        {
            throw new NotImplementedException();
        }
        #endregion

        private LapConstant CreateItemFromReader(IDataReader reader, int sessionId)
        {
            int nameIndex = reader.GetOrdinal("AttributeName");
            int valueIndex = reader.GetOrdinal("AttributeValue");
            int additionalSelectorIdIndex = reader.GetOrdinal("AdditionalSelectorId");
            int descriptionIndex = reader.GetOrdinal("Description");
            int unitsIndex = reader.GetOrdinal("Units");
            int formatIndex = reader.GetOrdinal("Format");

            // The column is unboxed as Int32 first because unboxing must name the exact stored
            // type, and casting the object straight to short would throw InvalidCastException; the
            // int is then narrowed to short.
            short additionalSelectorId = (short)(Int32)reader[additionalSelectorIdIndex];

            // Text columns go through ToString, so a DBNull name, description, units or format
            // becomes an empty string, while the value is passed on as the raw object.
            return new LapConstant(additionalSelectorId, reader[nameIndex].ToString(), reader[valueIndex], reader[descriptionIndex].ToString(), reader[unitsIndex].ToString(), reader[formatIndex].ToString())
            {
                SessionId = sessionId,
            };
        }

        private LapConstant CreateBinaryItemFromReader(IDataReader reader, int sessionId)
        {          
            int nameIndex = reader.GetOrdinal("AttributeName");
            int dataItemGuidIndex = reader.GetOrdinal("DataItemGUID");
            int additionalSelectorIdIndex = reader.GetOrdinal("AdditionalSelectorId");
            int descriptionIndex = reader.GetOrdinal("Description");
            int unitsIndex = reader.GetOrdinal("Units");
            int formatIndex = reader.GetOrdinal("Format");
            short additionalSelectorId = (short)(Int32)reader[additionalSelectorIdIndex];

			// A binary constant gets an empty byte array as its value; its data is referred to by
			// BinaryDataGuid, read from DataItemGUID.
			return new LapConstant(additionalSelectorId, reader[nameIndex].ToString(), new byte[0], reader[descriptionIndex].ToString(), reader[unitsIndex].ToString(), reader[formatIndex].ToString())
            {
                SessionId = sessionId,
                BinaryDataGuid = (Guid?)reader[dataItemGuidIndex]
            };
        }
    }
}
