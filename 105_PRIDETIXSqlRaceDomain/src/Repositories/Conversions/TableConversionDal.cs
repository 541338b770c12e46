/*
 * Loads and stores the table conversions of a session through stored procedures. GetConversions
 * streams the rows of one query and folds consecutive rows that share a ConversionId into one
 * TableConversion, whose raw and calibrated values become paired arrays. For writes,
 * CreateDataTable hands out a TableConversionTable, and Add sends such a filled table to the
 * database in one bulk call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Data.Common;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    internal class TableConversionDal : DataAccessBase, IConversionDal<TableConversion>
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of TableConversionDal
        /// </summary>
        /// <param name="connectionContext">SQLRace database context</param>
        public TableConversionDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Builds the result in one pass. The current conversion is flushed into the list each time
        /// the ConversionId changes, and once more after the last row.
        /// </summary>
        public IList<ConversionBase> GetConversions(Int32 sessionId, Version schemaVersion)
        {
            List<ConversionBase> tableConversions = new List<ConversionBase>();

            using (DataHelper dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_TableConversionBySessionGet"))
                {
                    int conversionIdOrdinal = reader.GetOrdinal("ConversionId");
                    int conversionNameOrdinal = reader.GetOrdinal("ConversionName");
                    int formatOrdinal = reader.GetOrdinal("Format");
                    int unitsOrdinal = reader.GetOrdinal("Units");

                    // Zero marks that no conversion has been started yet, so the first row read
                    // creates the first TableConversion.
                    int conversionId = 0;
                    // These buffers are reused for every conversion. ToArray copies them before
                    // Clear, so a conversion that has already been flushed keeps its values.
                    List<Double> rawValues = new List<Double>();
                    List<Double> calibratedValues = new List<Double>();
                    TableConversion tableConversion = null;

                    // Grouping only works if rows of the same conversion arrive next to each
                    // other. For example, ids 5, 5, 7 give conversion 5 with two points, and
                    // conversion 7 is flushed after the loop.
                    while (reader.Read())
                    {
                        int isInterpolatedOrdinal = reader.GetOrdinal("IsInterpolated");

                        int rawOrdinal = reader.GetOrdinal("RawValue");
                        int calibratedOrdinal = reader.GetOrdinal("CalibratedValue");

                        int readConvertionId = reader.GetInt32(conversionIdOrdinal);
                        if (conversionId == 0)
                        {
                            conversionId = readConvertionId;
                            tableConversion = new TableConversion(reader.GetString(conversionNameOrdinal), reader.GetString(unitsOrdinal), reader.GetString(formatOrdinal), reader.GetBoolean(isInterpolatedOrdinal));
                        }


                        // The name, units, format and interpolation flag come from the first row
                        // of each group. Later rows of the group add only value pairs.
                        if (readConvertionId == conversionId)
                        {
                            // A null RawValue adds no point. A conversion whose rows are all null
                            // still appears, with empty arrays.
                            if (!reader.IsDBNull(rawOrdinal))
                            {
                                rawValues.Add(Convert.ToDouble(reader[rawOrdinal]));
                                calibratedValues.Add(Convert.ToDouble(reader[calibratedOrdinal]));
                            }
                        }
                        else
                        {
                            // The id has changed, so the finished conversion gets its arrays
                            // before the buffers are cleared for the next one.
                            tableConversion.RawValues = rawValues.ToArray();
                            tableConversion.CalibratedValues = calibratedValues.ToArray();

                            tableConversions.Add(tableConversion);

                            conversionId = readConvertionId;

                            rawValues.Clear();
                            calibratedValues.Clear();

                            tableConversion = new TableConversion(reader.GetString(conversionNameOrdinal), reader.GetString(unitsOrdinal), reader.GetString(formatOrdinal), reader.GetBoolean(isInterpolatedOrdinal));

                            // The row that starts a new group may also carry the first value pair
                            // of that group.
                            if (!reader.IsDBNull(rawOrdinal))
                            {
                                rawValues.Add(Convert.ToDouble(reader[rawOrdinal]));
                                calibratedValues.Add(Convert.ToDouble(reader[calibratedOrdinal]));
                            }
                        }
                    }

                    // The last group is never followed by an id change, so it is flushed here. An
                    // empty result leaves this null, and the method returns an empty list.
                    if (tableConversion != null)
                    {
                        tableConversion.RawValues = rawValues.ToArray();
                        tableConversion.CalibratedValues = calibratedValues.ToArray();

                        tableConversions.Add(tableConversion);
                    }
                }
            }

            return tableConversions;
        }

        /// <summary>
        /// The table returned here is the one that callers fill and later pass to Add.
        /// </summary>
        public TypedDataTableBase<TableConversion> CreateDataTable(Int32 initialCapacity, System.Version schemaVersion)
        {
            return new TableConversionTable(initialCapacity);
        }

        public void Add(DataTable conversionTable)
        {
            using (DataHelper dataHelper = new DataHelper(ConnectionString))
            {
                // The whole DataTable goes to the procedure as a single table-valued parameter, so
                // every row is inserted in one call.
                dataHelper.AddParameter("@pConversionTable", ParameterDirection.Input, SqlDbType.Structured, conversionTable);

                //Increase command timeout for bulk operation
                dataHelper.CommandTimeout = 300;
                dataHelper.ExecuteNonQuery("prc_TableConversionBulkInsert");
            }
        }
        #endregion
    }
}
