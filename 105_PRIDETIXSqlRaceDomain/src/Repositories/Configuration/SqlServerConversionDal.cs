using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The conversions of a configuration set in a server database: rational and formula conversions by
    /// column, table conversions serialized in binary and text conversions serialized as XML, each
    /// kind in its own ConfigurationSet...Conversion table.
    /// </summary>
    internal class SqlServerConversionDal : DataAccessBase, IConfigurationSetItemDal<ConversionBase>
    {
        /// <summary>
        /// One result set of every conversion of the configuration set @pConfigurationSetId,
        /// tagged by kind (R rational, F formula, T table, X text); ReadItems reads it.
        /// </summary>
        internal const string SelectConversions = @"
            SELECT 'R' AS [Kind], [ConfigurationSetId], [ConversionId], [ConversionName], [Units], [Format],
                   [Coefficient1], [Coefficient2], [Coefficient3], [Coefficient4], [Coefficient5], [Coefficient6], NULL AS [Formula], NULL AS [DefinitionValue]
              FROM [ConfigurationSetRationalConversion] WHERE [ConfigurationSetId] IN ({0})
            UNION ALL
            SELECT 'F', [ConfigurationSetId], [ConversionId], [ConversionName], [Units], [Format], 0, 0, 0, 0, 0, 0, [Formula], NULL
              FROM [ConfigurationSetFormulaConversion] WHERE [ConfigurationSetId] IN ({0})
            UNION ALL
            SELECT 'T', [ConfigurationSetId], [ConversionId], [ConversionName], '', '', 0, 0, 0, 0, 0, 0, NULL, [DefinitionValue]
              FROM [ConfigurationSetTableConversion] WHERE [ConfigurationSetId] IN ({0})
            UNION ALL
            SELECT 'X', [ConfigurationSetId], [ConversionId], [ConversionName], '', '', 0, 0, 0, 0, 0, 0, NULL, [DefinitionValue]
              FROM [ConfigurationSetTextConversion] WHERE [ConfigurationSetId] IN ({0})";

        public SqlServerConversionDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Opens its own connection and transaction, so nothing is committed unless every
        /// conversion is written.
        /// </summary>
        public void Add(int id, InsertMode insertMode, IEnumerable<ConversionBase> items)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    Add(id, insertMode, items, helper);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Every row goes through the given helper, so the rows join the caller's transaction.
        /// </summary>
        public void Add(int id, InsertMode insertMode, IEnumerable<ConversionBase> items, IDataHelper dataHelper)
        {
            foreach (var conversion in items)
            {
                // The same parameter names are added again for every row, so each row starts from
                // Reset.
                dataHelper.Reset();
                dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                dataHelper.AddParameter("pConversionName", ParameterDirection.Input, DbType.String, conversion.Name);
                // Null units and formats are stored as empty strings, because ReadConversion reads
                // them with GetString.
                dataHelper.AddParameter("pUnits", ParameterDirection.Input, DbType.String, conversion.Units ?? string.Empty);
                dataHelper.AddParameter("pFormat", ParameterDirection.Input, DbType.String, conversion.FormatString ?? string.Empty);
                // The kind decides the table. A new kind needs a table, a branch here, a UNION arm
                // in SelectConversions and a case in ReadConversion.
                switch (conversion)
                {
                    case RationalConversion rational:
                        dataHelper.AddParameter("pCoefficient1", ParameterDirection.Input, DbType.Double, rational.Coefficient1);
                        dataHelper.AddParameter("pCoefficient2", ParameterDirection.Input, DbType.Double, rational.Coefficient2);
                        dataHelper.AddParameter("pCoefficient3", ParameterDirection.Input, DbType.Double, rational.Coefficient3);
                        dataHelper.AddParameter("pCoefficient4", ParameterDirection.Input, DbType.Double, rational.Coefficient4);
                        dataHelper.AddParameter("pCoefficient5", ParameterDirection.Input, DbType.Double, rational.Coefficient5);
                        dataHelper.AddParameter("pCoefficient6", ParameterDirection.Input, DbType.Double, rational.Coefficient6);
                        dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetRationalConversion]
                            ([ConfigurationSetId], [ConversionName], [Units], [Format], [Coefficient1], [Coefficient2], [Coefficient3], [Coefficient4], [Coefficient5], [Coefficient6])
                            VALUES (@pConfigurationSetId, @pConversionName, @pUnits, @pFormat, @pCoefficient1, @pCoefficient2, @pCoefficient3, @pCoefficient4, @pCoefficient5, @pCoefficient6)", CommandType.Text);
                        break;
                    case FormulaConversion formula:
                        // A null formula is stored as an empty string, because ReadConversion
                        // reads column 12 with GetString.
                        dataHelper.AddParameter("pFormula", ParameterDirection.Input, DbType.String, formula.Formula ?? string.Empty);
                        dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetFormulaConversion] ([ConfigurationSetId], [ConversionName], [Units], [Format], [Formula])
                            VALUES (@pConfigurationSetId, @pConversionName, @pUnits, @pFormat, @pFormula)", CommandType.Text);
                        break;
                    case TableConversion table:
                        // Units and format are not stored for table and text conversions;
                        // SelectConversions returns '' for them.
                        dataHelper.AddParameter("pDefinitionValue", ParameterDirection.Input, DbType.Binary, SerializerFactory.GetInstance<ISerializer<TableConversion>>().Serialize(table));
                        dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetTableConversion] ([ConfigurationSetId], [ConversionName], [DefinitionValue])
                            VALUES (@pConfigurationSetId, @pConversionName, @pDefinitionValue)", CommandType.Text);
                        break;
                    case TextConversion text:
                        var xml = SerializerFactory.GetInstance<IXmlSerializer<TextConversion>>().Serialize(text);
                        // Stored as the UTF-8 bytes of unformatted XML. ReadConversion decodes
                        // UTF-8 before parsing, so both sides must keep the same encoding.
                        dataHelper.AddParameter("pDefinitionValue", ParameterDirection.Input, DbType.Binary, Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting)));
                        dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetTextConversion] ([ConfigurationSetId], [ConversionName], [DefinitionValue])
                            VALUES (@pConfigurationSetId, @pConversionName, @pDefinitionValue)", CommandType.Text);
                        break;
                    default:
                        // Rows written earlier in the loop stay in the caller's transaction and
                        // are not committed here.
                        throw new NotSupportedException($"Conversion type {conversion.GetType().Name} cannot be stored.");
                }
            }
        }

        public List<ConversionBase> GetItems(int id)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                using (var reader = helper.ExecuteDataReader(string.Format(SelectConversions, "@pConfigurationSetId"), CommandType.Text))
                {
                    return ReadItems(reader, null);
                }
            }
        }

        /// <summary>
        /// Reads a result set shaped as SelectConversions.
        /// </summary>
        public List<ConversionBase> ReadItems(DbDataReader reader, Version dbVersion)
        {
            var conversions = new List<ConversionBase>();
            while (reader.Read())
            {
                conversions.Add(ReadConversion(reader));
            }

            return conversions;
        }

        internal static ConversionBase ReadConversion(DbDataReader reader)
        {
            // Columns follow SelectConversions: 0 kind, 2 id, 3 name, 4 units, 5 format, 6–11
            // coefficients, 12 formula, 13 definition.
            var name = reader.GetString(3);
            var units = reader.GetString(4);
            var format = reader.GetString(5);
            switch (reader.GetString(0))
            {
                case "R":
                    return new RationalConversion(name, units, format,
                        reader.GetDouble(6), reader.GetDouble(7), reader.GetDouble(8),
                        reader.GetDouble(9), reader.GetDouble(10), reader.GetDouble(11)) { Id = reader.GetInt32(2) };
                case "F":
                    // Formula rows carry zero coefficients, which are ignored here.
                    return new FormulaConversion(name, units, format, reader.GetString(12)) { Id = reader.GetInt32(2) };
                case "T":
                    // A NULL definition makes the byte array cast throw.
                    var table = SerializerFactory.GetInstance<ISerializer<TableConversion>>().Deserialize((byte[])reader[13]);
                    table.Id = reader.GetInt32(2);
                    return table;
                // Any tag other than R, F or T is read as a text conversion; SelectConversions
                // gives only X here.
                default:
                    var text = SerializerFactory.GetInstance<IXmlSerializer<TextConversion>>().Deserialize(XElement.Parse(Encoding.UTF8.GetString((byte[])reader[13])));
                    text.Id = reader.GetInt32(2);
                    return text;
            }
        }
    }
}
