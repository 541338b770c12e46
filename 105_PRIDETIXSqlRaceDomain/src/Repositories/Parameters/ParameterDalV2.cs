/*
 * Reads and writes parameter definitions for sessions. New parameters are loaded into a
 * ParameterDataTableV2 and bulk copied into PRIDETIX.Parameter in one operation. Modified
 * parameters are written in batches of 1000 through a stored procedure that takes each batch as a
 * table-valued parameter. Reading runs stored procedures that return parameter rows and builds a
 * Parameter or VirtualParameter from the discriminator byte. It then attaches channels and group
 * identifiers from later result sets, and finally applies RDA information to the parameters it
 * built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PRIDETIX.OCS.Metrics;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    internal class ParameterDalV2 : ParameterDalV2Base, IParameterDal
    {
        public ParameterDalV2(ConnectionContextBase connectionContext) : base(connectionContext)
        {
        }

        public void AddNewParameters(SessionContext sessionContext, IEnumerable<ParameterBase> parameters)
        {
            // All parameters are added to one table and written with a single bulk copy.
            AddParametersBulkCopy(parameters);
        }

        public void AddModifiedParameters(SessionContext sessionContext, IEnumerable<ParameterBase> parameters)
        {
            // BatchAction receives a batch size of 1000 and PersistParameters as the callback that
            // writes each batch.
            parameters.BatchAction(sessionContext, 1000, PersistParameters);
        }

        internal void AddParametersBulkCopy(IEnumerable<ParameterBase> parameters)
        {
            using (var dataTable = new ParameterDataTableV2(1000))
            {
                parameters.ForEach(dataTable.Add);

                Log.Write(LoggerEventType.Information, string.Format("Bulk copying {0} parameters", dataTable.Rows.Count));

                using (var dataHelper = new DataHelper(ConnectionString))
                {
                    dataHelper.BulkCopy("PRIDETIX.Parameter", dataTable);
                }
            }
        }

        private void PersistParameters(SessionContext sessionContext, ICollection<ParameterBase> parametersToPersist)
        {
            BulkAdd(parametersToPersist);
            // The collection passed in is emptied once its rows have been written.
            parametersToPersist.Clear();
        }

        private void BulkAdd(IEnumerable<ParameterBase> parameters)
        {
            using (var dataTable = new ParameterDataTableV2(1000))
            {
                parameters.ForEach(dataTable.Add);

                Log.Write(LoggerEventType.Information, string.Format("Persisting {0} parameters", dataTable.Rows.Count));

                using (var dataHelper = new DataHelper(ConnectionString))
                {
                    dataHelper.CommandTimeout = 300;
                    // The whole batch is sent as one structured parameter, so each batch costs a
                    // single procedure call.
                    dataHelper.AddParameter("@pParameterTable", ParameterDirection.Input, SqlDbType.Structured, dataTable);
                    dataHelper.ExecuteNonQuery("prc_ParameterBulkInsertV2");
                }
            }
        }

        public IEnumerable<ParameterBase> GetParametersBySessionId(SessionBase session, out Dictionary<uint, Channel> channels)
        {
            // Keyed by parameter id, so if an id repeats in the rows, the last parameter built is
            // kept. The later result-set readers receive this map.
            var parameters = new Dictionary<int, ParameterBase>();
            channels = new Dictionary<uint, Channel>();

            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, session.Id);

                using (var dataReader = dataHelper.ExecuteDataReader("prc_ChannelParameterBySessionGetV2"))
                {
                    // A null reader leaves both results empty, but RDA information is still
                    // applied below.
                    if (dataReader != null)
                    {
                        var ordinals = new ParameterOrdinalsV2(dataReader);

                        while (dataReader.Read())
                        {
                            var parameterId = (int)dataReader[ordinals.Id];
                            var parameterType = (ParameterType)dataReader.GetByte(ordinals.Discriminator);

                            if (parameterType == ParameterType.VirtualParameter)
                            {
                                parameters[parameterId] = CreateVirtualParameter(session.Id, parameterId, dataReader, ordinals);
                            }
                            else
                            {
                                parameters[parameterId] = CreateParameter(session.Id, parameterId, dataReader, ordinals);
                            }
                        }

                        // Result sets come in a fixed order: parameters, then channels, then group
                        // identifiers. Each NextResult advances one step, so these calls must stay
                        // in this sequence. When no parameters were read, the later sets are not
                        // read.
                        if (parameters.Count > 0)
                        {
                            dataReader.NextResult();
                            ReadChannelsAndAttachToParameters(session, dataReader, parameters, channels);

                            dataReader.NextResult();
                            FillGroupIdentifiersOnParameters(dataReader, parameters);
                        }
                    }
                }
            }

            // Runs after the DataHelper is disposed, over every parameter built, including an
            // empty set.
            ApplyRdaInformation(session, parameters.Values);
            // channels has been filled through its out argument by
            // ReadChannelsAndAttachToParameters.
            return parameters.Values;
        }

        /// <summary>
        /// Returns null when the procedure yields no rows, and parameterChannels then stays an
        /// empty list.
        /// </summary>
        public ParameterBase GetParameterByIdentifier(SessionBase session, string parameterIdentifier,
            out IList<Channel> parameterChannels)
        {
            Parameter parameter = null;
            parameterChannels = new List<Channel>();

            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.CommandTimeout = 300;
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, session.Id);
                dataHelper.AddParameter("pParameterIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, parameterIdentifier);

                using (var dataReader = dataHelper.ExecuteDataReader("prc_ParameterByIdentifierGet"))
                {
                    if (dataReader != null)
                    {
                        // Each row carries both parameter and channel columns, so every row yields
                        // one channel, and the first row also yields the parameter itself.
                        var ordinals = new ParameterOrdinalsV2(dataReader);
                        var channelOrdinals = new ChannelOrdinals(dataReader);

                        while (dataReader.Read())
                        {
                            // Here the id comes from the channel's ParameterId column, not from
                            // the parameter Id column used by the session query.
                            var parameterId = (int) dataReader[channelOrdinals.ParameterId];
                            var parameterType = (ParameterType)dataReader.GetByte(ordinals.Discriminator);

                            // A virtual-parameter row returns that parameter at once: channel
                            // building stops there and RDA information is not applied.
                            if (parameterType == ParameterType.VirtualParameter)
                            {
                                return CreateVirtualParameter(session.Id, parameterId, dataReader, ordinals);
                            }

                            var channel = CreateChannel(session, dataReader, channelOrdinals);

                            parameterChannels.Add(channel);

                            // Only the first row builds the parameter; later rows only add their
                            // channel to it.
                            if (parameter == null)
                            {
                                parameter = CreateParameter(session.Id, parameterId, dataReader, ordinals);
                            }

                            parameter.AddChannel(channel);
                        }
                    }
                }
            }

            // Reached with a null parameter when the procedure returns no rows, so RDA information
            // is only applied when a parameter was built.
            if (parameter != null)
            {
                ApplyRdaInformation(session, new List<ParameterBase> { parameter });
            }

            return parameter;
        }

        /// <summary>
        /// Maps one record to a Parameter in the constructor's argument order. The masks are read
        /// as 64-bit values and cast to uint, so 4294967295 becomes uint.MaxValue. Both list
        /// arguments start empty, and RDA is set to true on every parameter built here.
        /// </summary>
        private static Parameter CreateParameter(int sessionId, int parameterId, IDataRecord dataRecord, ParameterOrdinalsV2 ordinals)
        {
            return new Parameter(dataRecord.GetString(ordinals.Identifier),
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
                RDA = true
            };
        }

        /// <summary>
        /// Same mapping for virtual parameters, except that this constructor takes the conversion
        /// name before the masks and also reads FunctionCode and LanguageType.
        /// </summary>
        private static VirtualParameter CreateVirtualParameter(int sessionId, int parameterId, IDataRecord dataRecord, ParameterOrdinalsV2 ordinals)
        {
            return new VirtualParameter(dataRecord.GetString(ordinals.Identifier),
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
                (LanguageType) dataRecord.GetByte(ordinals.LanguageType),
                dataRecord.GetString(ordinals.ApplicationName))
            {
                SessionId = sessionId,
                Id = parameterId,
                RDA = true
            };
        }
    }
}
