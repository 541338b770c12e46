/*
 * Reads and writes session parameters and their channels in SQL Server for the V3 layout. New
 * parameters are bulk copied straight into the table, while modified ones go in batches of 1000
 * through a stored procedure that takes a table-valued parameter. Reads run stored procedures and
 * turn each row into a Parameter or a VirtualParameter according to a discriminator byte. RDA
 * information is applied to the parameters before they are returned.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ParameterDalV3 : ParameterDalV2Base, IParameterDal
    {
        public ParameterDalV3(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        /// <summary>
        /// Inserts rows straight into the PRIDETIX.Parameter table by bulk copy, bypassing stored
        /// procedures; the 1000 is the table's starting capacity, not a batch limit.
        /// </summary>
        public void AddNewParameters(SessionContext sessionContext, IEnumerable<ParameterBase> parameters)
        {
            using (var paramTable = new ParameterDataTableV3(1000))
            {
                parameters.ForEach(paramTable.Add);

                Log.Write(LoggerEventType.Debug, string.Format("Bulk copying {0} parameters", paramTable.Rows.Count));

                using (var dh = new DataHelper(ConnectionString))
                {
                    dh.BulkCopy("PRIDETIX.Parameter", paramTable);
                }
            }
        }

        /// <summary>
        /// The callback inserts the batch it receives, then clears it so the batching helper can
        /// refill the same collection for the next 1000 items.
        /// </summary>
        public void AddModifiedParameters(SessionContext sessionContext, IEnumerable<ParameterBase> parameters)
        {
            parameters.BatchAction(sessionContext,
                                   1000,
                                   (context, list) =>
                                       {
                                           BulkAdd(list);
                                           list.Clear();
                                       });
        }

        /// <summary>
        /// Fills a dictionary keyed by parameter id so that the later result sets can attach
        /// channels and group identifiers to the right parameter. The out channels dictionary is
        /// always assigned, even when the reader is null or no row is read.
        /// </summary>
        public IEnumerable<ParameterBase> GetParametersBySessionId(SessionBase session, out Dictionary<uint, Channel> channels)
        {
            var parameters = new Dictionary<int, ParameterBase>();

            channels = new Dictionary<uint, Channel>();

            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, session.Id);

                using (var reader = dh.ExecuteDataReader("prc_ChannelParameterBySessionGetV3"))
                {
                    if (reader != null)
                    {
                        var ordinals = new ParameterOrdinalsV3(reader);

                        while (reader.Read())
                        {
                            // A repeated id in the first result set replaces the parameter built
                            // earlier for that id.
                            var parameterId = (int)reader[ordinals.Id];
                            // The discriminator byte picks the factory: VirtualParameter rows also
                            // carry function code and language, and every other type becomes a
                            // plain Parameter.
                            var parameterType = (ParameterType)reader.GetByte(ordinals.Discriminator);
                            if (parameterType == ParameterType.VirtualParameter)
                            {
                                parameters[parameterId] = CreateVirtualParameter(session.Id, parameterId, reader, ordinals);
                            }
                            else
                            {
                                parameters[parameterId] = CreateParameter(session.Id, parameterId, reader, ordinals);
                            }
                        }

                        // With no parameters the reader is never advanced, so channels stays empty
                        // and the later result sets are not read. The NextResult calls must follow
                        // the procedure's result set order: parameters, then channels, then group
                        // identifiers.
                        if (parameters.Count > 0)
                        {
                            reader.NextResult();
                            ReadChannelsAndAttachToParameters(session, reader, parameters, channels);

                            reader.NextResult();
                            FillGroupIdentifiersOnParameters(reader, parameters);
                        }
                    }
                }
            }

            // Called even when nothing was read, in which case it receives an empty sequence.
            ApplyRdaInformation(session, parameters.Values);

            // The dictionary's value collection is returned directly, so its order is the
            // dictionary's enumeration order, not a guaranteed read order.
            return parameters.Values;
        }

        /// <summary>
        /// Each row of the result joins one channel to the parameter. The parameter is built from
        /// the first row, and every row, the first included, adds its channel to both the out list
        /// and the parameter.
        /// </summary>
        public ParameterBase GetParameterByIdentifier(SessionBase session, string parameterIdentifier, out IList<Channel> channelsForParameter)
        {
            Parameter result = null;

            channelsForParameter = new List<Channel>();

            using (var dh = new DataHelper(ConnectionString))
            {
                // Allows 5 * 60 = 300, the same value BulkAdd uses.
                dh.CommandTimeout = 5 * 60;
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, session.Id);
                dh.AddParameter("pParameterIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, parameterIdentifier);

                using (var reader = dh.ExecuteDataReader("prc_ParameterByIdentifierGetV2"))
                {
                    if (reader != null)
                    {
                        var parameterOrdinals = new ParameterOrdinalsV3(reader);
                        // Both ordinal sets come from the same reader because each row carries
                        // parameter and channel columns together.
                        var channelOrdinals = new ChannelOrdinals(reader);

                        while (reader.Read())
                        {
                            // The id is taken from the channel columns' ParameterId, not from the
                            // parameter Id ordinal.
                            var parameterId = (int)reader[channelOrdinals.ParameterId];
                            var parameterType = (ParameterType)reader.GetByte(parameterOrdinals.Discriminator);
                            // A virtual parameter row ends the method at once: no channel is read,
                            // channelsForParameter stays empty and ApplyRdaInformation is not
                            // called for it.
                            if (parameterType == ParameterType.VirtualParameter)
                            {
                                return CreateVirtualParameter(session.Id, parameterId, reader, parameterOrdinals);
                            }

                            var channel = CreateChannel(session, reader, channelOrdinals);

                            channelsForParameter.Add(channel);

                            if (result == null)
                            {
                                result = CreateParameter(session.Id, parameterId, reader, parameterOrdinals);
                            }
                            result.AddChannel(channel);
                        }
                    }
                }
            }

            // When no row matched, result is null and no RDA information is applied.
            if (result != null)
            {
                ApplyRdaInformation(session, new List<ParameterBase> {result});
            }

            return result;
        }

        /// <summary>
        /// AddNewParameters bulk copies into the table, but this method passes the whole batch to
        /// prc_ParameterBulkInsertV3 as one structured table-valued parameter. The DataTable's
        /// columns must therefore match the procedure's table type.
        /// </summary>
        private void BulkAdd(IEnumerable<ParameterBase> parameters)
        {
            using (var paramTable = new ParameterDataTableV3(1000))
            {
                parameters.ForEach(paramTable.Add);

                Log.Write(LoggerEventType.Debug, string.Format("Persisting {0} parameters", paramTable.Rows.Count));

                using (var dh = new DataHelper(ConnectionString))
                {
                    dh.CommandTimeout = 5 * 60;
                    dh.AddParameter("@pParameterTable", ParameterDirection.Input, SqlDbType.Structured, paramTable);

                    dh.ExecuteNonQuery("prc_ParameterBulkInsertV3");
                }
            }
        }

        /// <summary>
        /// Maps one V3 row to a Parameter. The typed getters are used without DBNull checks, so
        /// each of these columns must hold a value. The two masks are read as 64-bit integers and
        /// narrowed to uint, so a stored 4294967295 becomes uint.MaxValue. Fresh empty lists are
        /// passed for each parameter, and RDA is set to true on every parameter built here.
        /// </summary>
        private static Parameter CreateParameter(int sessionId, int parameterId, IDataRecord dataRecord, ParameterOrdinalsV3 ordinals)
        {
            var parameter = new Parameter(dataRecord.GetString(ordinals.Identifier),
                                          dataRecord.GetString(ordinals.Name),
                                          dataRecord.GetString(ordinals.Description),
                                          dataRecord.GetDouble(ordinals.UpperLimit),
                                          dataRecord.GetDouble(ordinals.LowerLimit),
                                          dataRecord.GetDouble(ordinals.UpperWarningLimit),
                                          dataRecord.GetDouble(ordinals.LowerWarningLimit),
                                          dataRecord.GetDouble(ordinals.OffsetValue),
                                          (uint)dataRecord.GetInt64(ordinals.BitMask),
                                          (uint)dataRecord.GetInt64(ordinals.ErrorMask),
                                          dataRecord.GetString(ordinals.ConversionFunctionName),
                                          new List<string>(),
                                          new List<uint>(),
                                          dataRecord.GetString(ordinals.ApplicationName))
                            {
                                SessionId = sessionId,
                                Id = parameterId,
                                RDA = true,
                                BitShift = dataRecord.GetInt16(ordinals.BitShift),
                                ByteOrder = (ByteOrderType)dataRecord.GetByte(ordinals.ByteOrder)
                            };
            return parameter;
        }

        /// <summary>
        /// Uses the same mapping as CreateParameter plus FunctionCode and LanguageType. This
        /// constructor takes ConversionFunctionName before the two masks rather than after them, so
        /// the argument lists of the two factories are not interchangeable.
        /// </summary>
        private static VirtualParameter CreateVirtualParameter(int sessionId, int parameterId, IDataRecord dataRecord, ParameterOrdinalsV3 ordinals)
        {
            var parameter = new VirtualParameter(dataRecord.GetString(ordinals.Identifier),
                                          dataRecord.GetString(ordinals.Name),
                                          dataRecord.GetString(ordinals.Description),
                                          dataRecord.GetDouble(ordinals.UpperLimit),
                                          dataRecord.GetDouble(ordinals.LowerLimit),
                                          dataRecord.GetDouble(ordinals.UpperWarningLimit),
                                          dataRecord.GetDouble(ordinals.LowerWarningLimit),
                                          dataRecord.GetDouble(ordinals.OffsetValue),
                                          dataRecord.GetString(ordinals.ConversionFunctionName),
                                          (uint)dataRecord.GetInt64(ordinals.BitMask),
                                          (uint)dataRecord.GetInt64(ordinals.ErrorMask),
                                          dataRecord.GetString(ordinals.FunctionCode),
                                          (LanguageType)dataRecord.GetByte(ordinals.LanguageType),
                                          dataRecord.GetString(ordinals.ApplicationName))
                                      {
                                          SessionId = sessionId,
                                          Id = parameterId,
                                          RDA = true,
                                          BitShift = dataRecord.GetInt16(ordinals.BitShift),
                                          ByteOrder = (ByteOrderType)dataRecord.GetByte(ordinals.ByteOrder)
                                      };
            return parameter;
        }
    }
}
