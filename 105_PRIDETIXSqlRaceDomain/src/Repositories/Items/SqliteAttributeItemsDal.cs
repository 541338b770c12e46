using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Items
{
    /// <summary>
    /// Named items of the sessions of a local file. A value is kept in the table of its type
    /// ({prefix}NVarcharValue, FloatValue, Datetime2Value, BitValue, BigintValue) under the id of
    /// its name in Attribute; binary values are kept whole in the binary item table. The additional
    /// selector is the lap number of lap items, and -1 for items of the whole session.
    /// </summary>
    internal abstract class SqliteAttributeItemsDal<T> : SQLiteItemsDalBase, IItemsDal<T>
        where T : SessionDataItem
    {
        /// <summary>
        /// float and int share tables with double and long. ReadItem gives them back as double and
        /// long.
        /// </summary>
        private static readonly Dictionary<Type, string> ValueTables = new Dictionary<Type, string>
        {
            { typeof(string), "NVarcharValue" },
            { typeof(double), "FloatValue" },
            { typeof(float), "FloatValue" },
            { typeof(DateTime), "Datetime2Value" },
            { typeof(bool), "BitValue" },
            { typeof(long), "BigintValue" },
            { typeof(int), "BigintValue" }
        };

        private readonly string valueTablePrefix;
        private readonly string binaryTable;
        private readonly bool hasConstantColumns;
        private readonly bool requireAdditionalSelector;

        protected SqliteAttributeItemsDal(ConnectionContextBase connectionContext, string valueTablePrefix, string binaryTable, bool hasConstantColumns, bool requireAdditionalSelector)
            : base(connectionContext)
        {
            this.valueTablePrefix = valueTablePrefix;
            this.binaryTable = binaryTable;
            this.hasConstantColumns = hasConstantColumns;
            this.requireAdditionalSelector = requireAdditionalSelector;
            InitializeProcedureNames();
        }

        /// <summary>
        /// The additional selector of the item, or null for an item of the whole session.
        /// </summary>
        protected abstract int? SelectorOf(T item);

        /// <summary>
        /// Builds an item read back; value is null for a binary item, which gets its guid.
        /// </summary>
        protected abstract T CreateItem(string name, object value, int sessionId, int selector, Guid? binaryGuid, string description, string units, string format);

        /// <summary>
        /// Column order must match ReadItem, which reads description, units and format at 6, 7 and
        /// 8.
        /// </summary>
        private string ConstantColumns => hasConstantColumns ? ", [Description], [Units], [Format]" : string.Empty;

        private string ConstantValues => hasConstantColumns ? ", @pDescription, @pUnits, @pFormat" : string.Empty;

        private string SelectorMatch => "(CASE WHEN COALESCE([AdditionalSelectorId], -1) = -1 THEN 0 ELSE 1 END) = @pRequireAdditionalSelector";

        protected override void InitializeProcedureNames()
        {
            // Upsert as delete then insert, keeping one row per session, attribute and selector in
            // the value's table.
            UpsertProcedureNames = ValueTables.ToDictionary(
                t => t.Key,
                t => $@"DELETE FROM [{valueTablePrefix}{t.Value}] WHERE [SessionId] = @pSessionId AND [AttributeId] = @pAttributeId AND COALESCE([AdditionalSelectorId], -1) = @pAdditionalSelectorId;
                        INSERT INTO [{valueTablePrefix}{t.Value}] ([SessionId], [AttributeId], [AdditionalSelectorId], [AttributeValue]{ConstantColumns})
                        VALUES (@pSessionId, @pAttributeId, @pAdditionalSelectorId, @pAttributeValue{ConstantValues})");
            // The value type is not known on delete, so every distinct table is cleared. Distinct
            // is needed because two types share FloatValue and two share BigintValue.
            DeleteProcedureName = string.Join(";", ValueTables.Values.Distinct().Select(table =>
                $@"DELETE FROM [{valueTablePrefix}{table}] WHERE [SessionId] = @pSessionId AND COALESCE([AdditionalSelectorId], -1) = @pAdditionalSelectorId
                   AND [AttributeId] IN (SELECT [AttributeId] FROM [Attribute] WHERE [AttributeName] = @pItemName)"));
            InsertBinaryProcedureName = $@"INSERT INTO [{binaryTable}] ([DataItemGUID], [SessionId], [AdditionalSelectorId], [AttributeName], [AttributeValue]{ConstantColumns})
                VALUES (@pDataItemGUID, @pSessionId, @pAdditionalSelectorId, @pDataName, @pAttributeValue{ConstantValues})";
            GetBinaryProcedureName = $"SELECT [AttributeValue] FROM [{binaryTable}] WHERE [DataItemGUID] = @pDataItemGUID";
            DeleteBinaryProcedureName = $"DELETE FROM [{binaryTable}] WHERE [DataItemGUID] = @pDataItemGUID";
            // Kind 'X' has no case in ReadItem, so binary items come back with a null value and
            // their guid. Columns follow SelectValues' order.
            GetItemsBinaryProcedureName = $@"SELECT 'X' AS [Kind], [SessionId], [AttributeName], NULL AS [AttributeValue], COALESCE([AdditionalSelectorId], -1) AS [AdditionalSelectorId], [DataItemGUID]{ConstantColumns}
                FROM [{binaryTable}] WHERE [SessionId] = @pSessionId AND {SelectorMatch}";
            // The {0} placeholder gets the session parameter at read time, giving IN
            // (@pSessionId).
            GetStringItemsProcedureName = SelectValues("{0}");
        }

        public void Add(T item)
        {
            // Binary values go whole to the binary table, and the item takes the new guid.
            if (item.Value is byte[] data)
            {
                var parameters = new List<DbParameter>
                {
                    new SQLiteParameter("@pDataName", item.Name),
                    new SQLiteParameter("@pSessionId", item.SessionId)
                };
                AddConstantParameters(item, (name, value) => parameters.Add(new SQLiteParameter(name, value)));
                item.BinaryDataGuid = GetBinaryDataDal().InsertSessionDataItem(InsertBinaryProcedureName, parameters, data, SelectorOf(item));
                return;
            }

            var attributeId = FindAttributeId(item);
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
                helper.AddParameter("pAttributeId", ParameterDirection.Input, DbType.Int32, attributeId);
                // A null selector is stored as -1.
                helper.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, DbType.Int32, SelectorOf(item) ?? -1);
                helper.AddParameter("pAttributeValue", ParameterDirection.Input, DbTypeOf(item.Value), item.Value);
                // The helper takes names without the @.
                AddConstantParameters(item, (name, value) => helper.AddParameter(name.TrimStart('@'), ParameterDirection.Input, DbType.String, value));
                helper.ExecuteNonQuery(GetProcedureName(item.Value));
            }
        }

        public void Add(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Remove(T item)
        {
            // Binary items are removed by their guid.
            if (item.Value is byte[] && item.BinaryDataGuid.HasValue)
            {
                DeleteBinaryItem(item);
                return;
            }

            Remove(item, DeleteProcedureName, SelectorOf(item));
        }

        public IList<T> GetItems(int sessionId)
        {
            var items = GetItems(sessionId, string.Format(GetStringItemsProcedureName, "@pSessionId"), ReadItem, requireAdditionalSelector).ToList();
            GetBinaryItems(sessionId, items, ReadItem, requireAdditionalSelector);
            return items;
        }

        public IList<T> GetItems(List<int> sessionIds)
        {
            var items = new List<T>();
            foreach (var sessionId in sessionIds)
            {
                items.AddRange(GetItems(sessionId));
            }

            return items;
        }

        /// <summary>
        /// Removes the given items of the session and then adds the new ones.
        /// </summary>
        public override void Replace(int sesionId, List<SessionDataItem> removeItems, List<SessionDataItem> addItems)
        {
            // Removes run first, so an item in both lists ends up present.
            foreach (var item in removeItems.OfType<T>())
            {
                Remove(item);
            }

            foreach (var item in addItems.OfType<T>())
            {
                // Added items are moved to the given session before they are stored.
                item.SessionId = sesionId;
                Add(item);
            }
        }

        /// <summary>
        /// One result set per value table, every row tagged by its kind.
        /// </summary>
        private string SelectValues(string sessionIds)
        {
            // These letters must match the cases in ReadItem.
            var kinds = new[] { ("S", "NVarcharValue"), ("F", "FloatValue"), ("D", "Datetime2Value"), ("B", "BitValue"), ("L", "BigintValue") };
            // Columns are prefixed with v. so they stay unambiguous beside the joined Attribute
            // table.
            return string.Join(";", kinds.Select(k =>
                $@"SELECT '{k.Item1}' AS [Kind], v.[SessionId], a.[AttributeName], v.[AttributeValue], COALESCE(v.[AdditionalSelectorId], -1) AS [AdditionalSelectorId], NULL AS [DataItemGUID]{ConstantColumns.Replace("[", "v.[")}
                   FROM [{valueTablePrefix}{k.Item2}] v INNER JOIN [Attribute] a ON a.[AttributeId] = v.[AttributeId]
                   WHERE v.[SessionId] IN ({sessionIds}) AND {SelectorMatch.Replace("[AdditionalSelectorId]", "v.[AdditionalSelectorId]")}"));
        }

        private T ReadItem(IDataReader reader, int sessionId)
        {
            object value;
            switch (reader.GetString(0))
            {
                case "S": value = reader.GetString(3); break;
                case "F": value = reader.GetDouble(3); break;
                case "D": value = reader.GetDateTime(3); break;
                case "B": value = reader.GetBoolean(3); break;
                case "L": value = reader.GetInt64(3); break;
                default: value = null; break;
            }

            // Only binary rows carry a guid, read as text and parsed.
            var binaryGuid = reader.IsDBNull(5) ? (Guid?)null : new Guid(reader[5].ToString());
            return CreateItem(reader.GetString(2), value, reader.GetInt32(1), reader.GetInt32(4), binaryGuid,
                              hasConstantColumns && !reader.IsDBNull(6) ? reader.GetString(6) : null,
                              hasConstantColumns && !reader.IsDBNull(7) ? reader.GetString(7) : null,
                              hasConstantColumns && !reader.IsDBNull(8) ? reader.GetString(8) : null);
        }

        private void AddConstantParameters(T item, Action<string, object> add)
        {
            if (hasConstantColumns && item is Constant constant)
            {
                // Nulls are stored as empty strings, so they read back as empty, not null.
                add("@pDescription", constant.Description ?? string.Empty);
                add("@pUnits", constant.Units ?? string.Empty);
                add("@pFormat", constant.Format ?? string.Empty);
            }
        }

        private static DbType DbTypeOf(object value)
        {
            switch (value)
            {
                case string _: return DbType.String;
                case double _: return DbType.Double;
                // Stored as double and read back as double.
                case float _: return DbType.Double;
                case DateTime _: return DbType.DateTime;
                case bool _: return DbType.Boolean;
                // Any other value, int and long included, is stored as Int64.
                default: return DbType.Int64;
            }
        }
    }
}
