/*
 * Stores session constants in SQL Server, choosing the stored procedure from the kind of value
 * each constant holds. The constructor reads the database version first and then fills the
 * procedure names: a type-keyed upsert map, in which float and double share one procedure and int
 * and long share another, plus delete and fetch names, plus binary procedure names picked from
 * where the database keeps channel data. Add and Remove branch on whether Value is a byte array:
 * binary values go through the binary data DAL and are tracked by the GUID it returns, while other
 * values are upserted by name through a one-row table-valued parameter.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Constants
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;

    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
    using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;
    using PRIDETIX.SqlRace.Domain.Repositories.Items;
    using PRIDETIX.SqlRace.Enumerators;

    internal class ConstantsDalBase : ItemsDalBase
    {
        /// <summary>
        /// The database version, represented as a Version structure, which is comparable.  Extracted
        /// from the connection at construction time.
        /// </summary>
        private readonly Version currentDbVersion;

        /// <summary>
        /// Initializes a new instance of the ConstantsDalBase class.
        /// </summary>
        /// <param name="connectionContext">The connection context.</param>
        protected ConstantsDalBase(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
            // The version must be parsed before InitializeProcedureNames runs, because the
            // storage-location switch compares against it; Version's string constructor throws if
            // DatabaseVersion is not a dotted numeric version such as "1.53".
            this.currentDbVersion = new Version(connectionContext.DatabaseVersion);
            // The override is sealed, so this call from the constructor always runs this class's
            // setup and no derived class can swap in code that would run before its own
            // constructor.
            this.InitializeProcedureNames();
        }

        /// <summary>
        /// Initializes the stored procedure names
        /// </summary>
        protected sealed override void InitializeProcedureNames()
        {
            // The procedure names for the constants dal are stored in a master dictionary keyed
            // by data type.

            this.UpsertProcedureNames = new Dictionary<Type, string>
            {
                { typeof(string), "prc_ConstantAttributeNVarcharValueUpsert" },
                { typeof(bool), "prc_ConstantAttributeBitValueUpsert" },
                { typeof(float), "prc_ConstantAttributeFloatValueUpsert" },
                { typeof(double), "prc_ConstantAttributeFloatValueUpsert" },
                { typeof(int), "prc_ConstantAttributeBigintValueUpsert" },
                { typeof(long), "prc_ConstantAttributeBigintValueUpsert" },
                { typeof(DateTime), "prc_ConstantAttributeDatetimeValueUpsert" }
            };

            this.DeleteProcedureName = "prc_ConstantItemDelete";
            this.GetItemsProcedureName = "prc_ConstantAttributesBySessionGet";

            // Binary items are kept where the database keeps its file streams: in .ssnx (MAT)
            // files, through the MAT procedures, or in the SQL Server file stream. If the storage
            // location matches none of these cases, the binary procedure names are left unset. The
            // MAT files of schemas before and from 1.48 use the same MAT procedures.
            switch (CompatibilityChecker.ChannelDataStorageLocation(this.currentDbVersion, DbEngine.SQLServer,
                        FileStreamTypeHelper.TypeOf(DataAccessFactory.CreateSettingsDal(this.ConnectionString).GetFileStreamType())))
            {
                // Cases with when clauses are tested in order, so this guarded SsnxFile case has
                // to stay above the plain SsnxFile case below, which would otherwise subsume it.
                case ChannelDataStorage.SsnxFile when this.currentDbVersion < CompatibilityChecker.VersionSupportingEventsInCache:
                    {
                        this.InsertBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemInsert";
                        this.GetBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemInfoGet";
                        this.DeleteBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemDelete";
                        this.GetItemsBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemsBySessionGet";
                        break;
                    }

                case ChannelDataStorage.SqlServerFilestream:
                    {
                        this.InsertBinaryProcedureName = "dbo.prc_ConstantDataItemInsert";
                        this.GetBinaryProcedureName = "dbo.prc_ConstantDataItemInfoGet";
                        this.DeleteBinaryProcedureName = "dbo.prc_ConstantDataItemDelete";
                        this.GetItemsBinaryProcedureName = "dbo.prc_ConstantDataItemsBySessionGet";
                        break;
                    }

                // Reached for SsnxFile storage when the database version is at or above
                // VersionSupportingEventsInCache.
                case ChannelDataStorage.SsnxFile:
                    {
                        this.InsertBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemInsert";
                        this.GetBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemInfoGet";
                        this.DeleteBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemDelete";
                        this.GetItemsBinaryProcedureName = "dbo.prc_MAT_ConstantDataItemsBySessionGet";
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes a constant by one of two routes: a byte-array value that already has a
        /// BinaryDataGuid, set by Add on insert, is deleted through DeleteBinaryItem and the method
        /// returns early; every other case, including a byte-array value whose GUID is still null
        /// and a null Value, falls through to the ordinary delete procedure with the item's
        /// AdditionalSelector.
        /// </summary>
        protected void Remove<T>(T item)
            where T : Constant
        {
            if (item.Value is byte[])
            {
                if (item.BinaryDataGuid != null)
                {
                    this.DeleteBinaryItem(item);
                    return;
                }
            }

            this.Remove(item, this.DeleteProcedureName, item.AdditionalSelector);
        }

        /// <summary>
        /// Binary values are sent to InsertBinaryProcedureName with the list from
        /// CreateParameterListToInsert; all other values must be non-null, because the value's
        /// runtime type becomes the table column type and is passed to GetProcedureName.
        /// </summary>
        protected void Add<T>(T item)
            where T : Constant
        {
            if (item.Value is byte[])
            {
                IBinaryDataItemsDal binaryDataItemsDal = this.GetBinaryDataDal();

                // The GUID returned for the new binary row is written back onto the item, which is
                // what lets Remove later take the binary delete path for it.
                item.BinaryDataGuid = binaryDataItemsDal.InsertSessionDataItem(
                    this.InsertBinaryProcedureName,
                    CreateParameterListToInsert(item),
                    item.Value as byte[],
                    item.AdditionalSelector);
            }
            else
            {
                // The one-row table is passed as a structured parameter, and its value column
                // takes the value's own CLR type, so a double 3.5 yields a double column and an
                // int 7 an int column.
                using (var attributeList = new DataTable())
                {
                    attributeList.Columns.Add("AttributeName", typeof(string));
                    attributeList.Columns.Add("AttributeValue", item.Value.GetType());
                    attributeList.Rows.Add(item.Name, item.Value);

                    var procedureName = this.GetProcedureName(item.Value);

                    using (var idh = new SqlServerDataHelper(this.ConnectionString))
                    {
                        idh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);

                        // The selector parameter is only added when the item has one, so unscoped
                        // constants send no pAdditionalSelectorId at all.
                        if (item.AdditionalSelector != null)
                        {
                            idh.AddParameter("pAdditionalSelectorId", ParameterDirection.Input, SqlDbType.Int, item.AdditionalSelector);
                        }

                        idh.AddParameter("pAttributeList", ParameterDirection.Input, SqlDbType.Structured, attributeList);
                        // Null description, units and format are sent as empty strings rather than
                        // database nulls.
                        idh.AddParameter("pDescription", ParameterDirection.Input, SqlDbType.NVarChar, item.Description ?? string.Empty);
                        idh.AddParameter("pUnits", ParameterDirection.Input, SqlDbType.NVarChar, item.Units ?? string.Empty);
                        idh.AddParameter("pFormat", ParameterDirection.Input, SqlDbType.NVarChar, item.Format ?? string.Empty);

                        idh.ExecuteNonQuery(procedureName);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the parameters for the binary insert call; unlike Add these carry the @ prefix
        /// and send the name directly rather than in a table. A fresh list is built on each call,
        /// and the selector is appended only when present, so the list holds six or seven entries.
        /// </summary>
        private static List<DbParameter> CreateParameterListToInsert(Constant item)
        {
            var parameters = new List<DbParameter>
                                 {
                                     new SqlParameter("@pDataName", item.Name),
                                     new SqlParameter("@pSessionId", item.SessionId),
                                     new SqlParameter("@pDescription", item.Description ?? string.Empty),
                                     new SqlParameter("@pUnits", item.Units ?? string.Empty),
                                     new SqlParameter("@pFormat", item.Format ?? string.Empty),
                                     new SqlParameter("@pAttributeDataLength", -1)
                                 };

            if (item.AdditionalSelector != null)
            {
                parameters.Add(new SqlParameter("@pAdditionalSelectorId", item.AdditionalSelector));
            }

            return parameters;
        }
    }
}
