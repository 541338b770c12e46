/*
 * Reads a session's formula conversions from SQL Server and bulk-writes them back. GetConversions
 * runs a stored procedure for one session and turns each row into a FormulaConversion, tagged with
 * its database Id and the session Id. CreateDataTable hands out a FormulaConversionTable sized by
 * the caller. Add sends a whole DataTable to a bulk-insert procedure as one structured parameter.
 * Each method opens and disposes its own DataHelper, so no connection state is shared between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    
    internal class FormulaConversionDal : DataAccessBase, IConversionDal<FormulaConversion>
    {
        public FormulaConversionDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }

        public IList<ConversionBase> GetConversions(int sessionId, Version schemaVersion)
        {
            var conversions = new List<ConversionBase>();

            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (var dataReader = dataHelper.ExecuteDataReader("prc_FormulaConversionBySessionGet"))
                {
                    while (dataReader.Read())
                    {
                        // Columns are looked up by name, so their order in the result set does not
                        // matter. A NULL in a text column becomes an empty string through
                        // DBNull.ToString, while ConversionId must hold a non-null int for the
                        // cast below.
                        var conversionIdOrdinal = dataReader.GetOrdinal("ConversionId");
                        var conversionNameOrdinal = dataReader.GetOrdinal("ConversionName");
                        var formatOrdinal = dataReader.GetOrdinal("Format");
                        var unitsOrdinal = dataReader.GetOrdinal("Units");
                        var formulaOrdinal = dataReader.GetOrdinal("Formula");

                        conversions.Add(
                            new FormulaConversion(
                                dataReader[conversionNameOrdinal].ToString(),
                                dataReader[unitsOrdinal].ToString(),
                                dataReader[formatOrdinal].ToString(),
                                dataReader[formulaOrdinal].ToString()
                            )
                                {
                                    Id = (int) dataReader[conversionIdOrdinal],
                                    SessionId = sessionId
                                }
                            );
                    }
                }
            }

            return conversions;
        }

        /// <summary>
        /// The same table type is returned for every schema version; initialCapacity only presizes
        /// it.
        /// </summary>
        public TypedDataTableBase<FormulaConversion> CreateDataTable(int initialCapacity, Version schemaVersion)
        {
            return new FormulaConversionTable(initialCapacity);
        }

        public void Add(DataTable conversionTable)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                // The table goes in as a table-valued parameter, so all rows reach the procedure
                // in one round trip. The command timeout is set to 300 before running it.
                dataHelper.AddParameter(
                    "@pConversionTable",
                    ParameterDirection.Input,
                    SqlDbType.Structured,
                    conversionTable);

                dataHelper.CommandTimeout = 300;
                dataHelper.ExecuteNonQuery("prc_FormulaConversionBulkInsert");
            }
        }
    }
}
