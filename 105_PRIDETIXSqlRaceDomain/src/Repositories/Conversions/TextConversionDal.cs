/*
 * Reads and bulk-writes text conversions through stored procedures. GetConversions streams rows
 * from prc_TextConversionBySessionGet, each carrying at most one raw/string value pair, and folds
 * consecutive rows with the same ConversionId into one TextConversion. Add sends a filled
 * DataTable as a table-valued parameter to prc_TextConversionBulkInsert. CreateDataTable supplies
 * the TextConversionTable that callers fill before calling Add.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    internal class TextConversionDal : DataAccessBase, IConversionDal<TextConversion>
    {
        public TextConversionDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        { }


        public IList<ConversionBase> GetConversions(int sessionId, Version schemaVersion)
        {
            var conversions = new List<ConversionBase>();
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (var reader = dh.ExecuteDataReader("prc_TextConversionBySessionGet"))
                {
                    var conversionIdCol = reader.GetOrdinal("ConversionId");
                    var conversionNameCol = reader.GetOrdinal("ConversionName");
                    var formatCol = reader.GetOrdinal("Format");
                    var unitsCol = reader.GetOrdinal("Units");
                    // Zero means no conversion has been started yet, so the grouping below relies
                    // on real ConversionId values never being 0.
                    var conversionId = 0;

                    // These lists collect the pairs of the current group. They are copied into the
                    // conversion with ToArray and then cleared, so the arrays already handed out
                    // are not affected.
                    var doubleEntries = new List<double>();
                    var stringEntries = new List<string>();
                    TextConversion currentConversion = null;

                    while (reader.Read())
                    {
                        var defaultValueCol = reader.GetOrdinal("DefaultValue");
                        var rawValueCol = reader.GetOrdinal("RawValue");
                        var stringValueCol = reader.GetOrdinal("StringValue");
                        // Grouping compares each row only with the previous group, so rows must
                        // arrive clustered by ConversionId. For example, ids 5,5,7,5 would produce
                        // three conversions, two of them for id 5.
                        var conversionOrdinal = reader.GetInt32(conversionIdCol);
                        if (conversionId == 0)
                        {
                            conversionId = conversionOrdinal;
                            currentConversion = new TextConversion(reader.GetString(conversionNameCol), reader.GetString(unitsCol), reader.GetString(formatCol), reader.GetString(defaultValueCol));
                        }

                        if (conversionOrdinal == conversionId)
                        {
                            // A row with a null RawValue still defines the conversion's name,
                            // units, format and default, but adds no pair. A conversion whose rows
                            // are all null therefore ends up with empty arrays.
                            if (!reader.IsDBNull(rawValueCol))
                            {
                                doubleEntries.Add(Convert.ToDouble(reader[rawValueCol]));
                                stringEntries.Add(reader.GetString(stringValueCol));
                            }
                        }
                        else
                        {
                            // Push previous conversion
                            currentConversion.Values = doubleEntries.ToArray();
                            // The previous group is closed only when a row with a different id
                            // appears.
                            currentConversion.StringValues = stringEntries.ToArray();
                            conversions.Add(currentConversion);

                            // Restart with next conversion
                            conversionId = conversionOrdinal;
                            doubleEntries.Clear();
                            stringEntries.Clear();
                            // The new conversion's header is read from the same row that changed
                            // the id, and that row's pair is added below.
                            currentConversion = new TextConversion(reader.GetString(conversionNameCol), reader.GetString(unitsCol), reader.GetString(formatCol), reader.GetString(defaultValueCol));

                            if (!reader.IsDBNull(rawValueCol))
                            {
                                doubleEntries.Add(Convert.ToDouble(reader[rawValueCol]));
                                stringEntries.Add(reader.GetString(stringValueCol));
                            }
                        }
                    }
                    // Push last conversion if present
                    if (currentConversion != null)
                    {
                        // The loop flushes only on an id change, so the final group is pushed
                        // here. If the reader returned no rows, currentConversion stays null and
                        // an empty list is returned.
                        currentConversion.Values = doubleEntries.ToArray();
                        currentConversion.StringValues = stringEntries.ToArray();
                        conversions.Add(currentConversion);
                    }
                }
            }

            return conversions;
        }

        public TypedDataTableBase<TextConversion> CreateDataTable(int initialCapacity, Version schemaVersion)
        {
            return new TextConversionTable(initialCapacity);
        }

        public void Add(DataTable conversionTable)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                // The table is passed as a Structured parameter, so its columns must match the
                // table type the procedure expects, in the same order.
                dh.AddParameter("@pConversionTable", ParameterDirection.Input, SqlDbType.Structured, conversionTable);
                dh.CommandTimeout = 300;
                dh.ExecuteNonQuery("prc_TextConversionBulkInsert");
            }
        }
    }
}
