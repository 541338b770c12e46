/*
 * Loads and stores session constants on SQL Server by delegating to generic helpers inherited from
 * ConstantsDalBase. GetItems builds constants from ordinary rows with CreateItemFromReader, then
 * passes that list to GetBinaryItems along with CreateBinaryItemFromReader for constants whose
 * value is binary data identified by a GUID. The two factory methods read the same descriptive
 * columns and differ only in where the value comes from.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Constants
{
	using System.Collections.Generic;
	using System.Data;
	using Extensions;
	using Infrastructure;
	using Interfaces;
	using Items;

	internal class SqlServerConstantsDal : ConstantsDalBase, IItemsDal<Constant>
	{
		public SqlServerConstantsDal(ConnectionContextBase connectionContext)
			: base(connectionContext)
		{
		}

		public void Add(Constant item)
		{
			Add<Constant>(item);
		}

		public void Add(IEnumerable<Constant> items)
		{
		    // Items are added one at a time through the single-item Add, in enumeration order.
		    foreach (var item in items)
		    {
		        Add(item);
		    }
		}

		public void Remove(Constant item)
		{
			Remove<Constant>(item);
		}

		public IList<Constant> GetItems(int sessionId)
		{
			IList<Constant> constants = GetItems(sessionId, GetItemsProcedureName, CreateItemFromReader, false);
			GetBinaryItems(sessionId, constants, CreateBinaryItemFromReader, false);

			return constants;
		}

		public IList<Constant> GetItems(List<int> sessionIds)
		{
			// GetItems(int) runs once per session id, and the results are concatenated in the
			// order of sessionIds.
			return sessionIds.SelectMany(GetItems).ToList();
		}

		private Constant CreateItemFromReader(IDataReader reader, int sessionId)
		{
			int attributeNameOrd = reader.GetOrdinal("AttributeName");
			int attributeValueOrd = reader.GetOrdinal("AttributeValue");
			int additionalSelectorOrd = reader.GetOrdinal("AdditionalSelectorId");
			int descriptionOrd = reader.GetOrdinal("Description");
			int unitsOrd = reader.GetOrdinal("Units");
			int formatOrd = reader.GetOrdinal("Format");

			// The AttributeValue column is passed as a raw object, so the constant keeps whatever
			// type the reader returns.
			var constant = new Constant(
				reader[attributeNameOrd].ToString(),
				reader[attributeValueOrd],
				reader[descriptionOrd].ToString(),
				reader[unitsOrd].ToString(),
				reader[formatOrd].ToString())
								{
									SessionId = sessionId,
									AdditionalSelector = reader.IsDBNull(additionalSelectorOrd) ? null : (int) reader[additionalSelectorOrd]
								};

			return constant;
		}

		private Constant CreateBinaryItemFromReader(IDataReader reader, int sessionId)
		{
			int attributeNameOrd = reader.GetOrdinal("AttributeName");
			int guidOrd = reader.GetOrdinal("DataItemGUID");
			int additionalSelectorOrd = reader.GetOrdinal("AdditionalSelectorId");
			int descriptionOrd = reader.GetOrdinal("Description");
			int unitsOrd = reader.GetOrdinal("Units");
			int formatOrd = reader.GetOrdinal("Format");

			var constant = new Constant(
				reader[attributeNameOrd].ToString(),
				new byte[0],
				reader[descriptionOrd].ToString(),
				reader[unitsOrd].ToString(),
				reader[formatOrd].ToString())
								{
									SessionId = sessionId,
									AdditionalSelector = reader.IsDBNull(additionalSelectorOrd) ? null : (int) reader[additionalSelectorOrd],
									BinaryDataGuid = (System.Guid) reader[guidOrd]
								};

			return constant;
		}
	}
}
