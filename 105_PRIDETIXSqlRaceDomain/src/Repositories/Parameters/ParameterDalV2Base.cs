using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Parameters
{
    /// <summary>
    /// Contains shared code for Dal classes that talk to the v2 Schema.
    /// </summary>
    internal class ParameterDalV2Base : ParameterDalBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterDalBase" /> class.
        /// </summary>
        /// <param name="connectionContext">The connection context.</param>
        protected ParameterDalV2Base(ConnectionContextBase connectionContext) : base(connectionContext)
        {
        }

        /// <summary>
        /// Applies the RDA information to the supplied parameters.
        /// </summary>
        protected void ApplyRdaInformation(SessionBase session, IEnumerable<ParameterBase> parameters)
        {
            // Group the parameters by Application Group.
            IEnumerable<IGrouping<string, ParameterBase>> applications = parameters.GroupBy(item => item.ApplicationName);

            // RDA is read once per application group rather than once per parameter, so each
            // distinct ApplicationName costs one database call.
            foreach (IGrouping<string, ParameterBase> application in applications)
            {
                RdaSettings rdaSettings = ReadRDA(session.SessionContext, application.Key);
                Log.Write(LoggerEventType.Debug, string.Format("ApplyRdaInformation for app {0}, settings are {1}",
                        application.Key, rdaSettings));

                foreach (ParameterBase parameter in application)
                {
                    // Every parameter in the group is assigned, so settings already set on a
                    // parameter are always replaced.
                    parameter.RDA = rdaSettings.GetRda(parameter.Identifier);
                }
            }
        }

        /// <summary>
        /// Reads the allow/deny document for the provided application group.
        /// </summary>
        internal RdaSettings ReadRDA(SessionContext sessionContext, string applicationName)
        {
            using (var helper = new DataHelper(ConnectionString))
            {
                // Five minutes, matching the other long-running calls in this class.
                helper.CommandTimeout = 300;
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionContext.SessionId);
                helper.AddParameter("pApplicationGroup", ParameterDirection.Input, SqlDbType.NVarChar, applicationName);
                using (DbDataReader reader = helper.ExecuteDataReader("prc_ApplicationGroupRdaGet"))
                {
                    // Only the first row is read; any further rows are ignored.
                    if (reader.Read())
                    {
                        int rdaOrdinal = reader.GetOrdinal("RdaSettings");
                        string encryptedRdaSettings = reader.GetString(rdaOrdinal);

                        // The stored text is tied to both the session key and the application
                        // name, so it must be decrypted with the same pair that UpdateRDA used to
                        // encrypt it.
                        string rdaSettings = DecryptString(sessionContext.SessionKey, applicationName, encryptedRdaSettings);

                        return new RdaSettings(applicationName, rdaSettings);
                    }
                }
            }

            // When no row exists for the group, every parameter in it is treated as unrestricted.
            return new RdaSettings(applicationName, RdaSetting.AllParametersAreUnrestricted);
        }

        /// <summary>
        /// Updates the RDA for the specified application group in the specified session.
        /// </summary>
        public void UpdateRDA(SessionContext sessionContext, RdaSettings rdaSettings)
        {
            // Encrypted with the session key and application name; ReadRDA must decrypt with the
            // same pair.
            string encryptedRdaSettings = EncryptString(sessionContext.SessionKey, rdaSettings.ApplicationName,
                rdaSettings.GetStringValue());

            using (var helper = new DataHelper(ConnectionContext.ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionContext.SessionId);
                helper.AddParameter("pApplicationGroup", ParameterDirection.Input, SqlDbType.NVarChar,
                    rdaSettings.ApplicationName);
                helper.AddParameter("pRdaSettings", ParameterDirection.Input, SqlDbType.NVarChar, encryptedRdaSettings);
                // An upsert, so writing settings for the same session and group again replaces
                // them rather than adding a second row.
                helper.ExecuteNonQuery("prc_ApplicationGroupRdaUpsert");
            }
        }

        /// <summary>
        /// Reads every channel from the supplied <paramref name="reader"/> and attaches them to the correct parameter.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="reader">The reader containing channel information.</param>
        /// <param name="parameters">The parameters - the channel will be added to the matching parameter.</param>
        /// <param name="channels">All channels - all channels will be added to this dictionary.</param>
        protected void ReadChannelsAndAttachToParameters(SessionBase session, DbDataReader reader,
           Dictionary<int, ParameterBase> parameters, Dictionary<uint, Channel> channels)
        {
            // Column ordinals are looked up once, before the loop, not on every row.
            var ordinals = new ChannelOrdinals(reader);

            while (reader.Read())
            {
                Channel channel = CreateChannel(session, reader, ordinals);
                // Indexer assignment, so a duplicate channel id keeps the last row read instead of
                // throwing.
                channels[channel.Id] = channel;

                int parameterId = (int)reader[ordinals.ParameterId];

                ParameterBase parameter;
                // Every channel is added to the dictionary, but only channels whose parameter is
                // known and is a Parameter are attached; others stay unattached.
                if (parameters.TryGetValue(parameterId, out parameter))
                {       
                    if(parameters[parameterId] is Parameter)
                    (parameters[parameterId] as Parameter).AddChannel(channel);
                }
            }
        }

        /// <summary>
        /// Reads a list of group ids from the supplied <paramref name="parameterReader"/> and attaches them to their parent.
        /// </summary>
        /// <param name="parameterReader">The parameterReader containing some parameters.</param>
        /// <param name="parameters">A list of parameters that can be attached to.</param>
        /// <remarks>Group ids are just ids and have no other information on them.</remarks>
        protected static void FillGroupIdentifiersOnParameters(IDataReader parameterReader,
            Dictionary<int, ParameterBase> parameters)
        {
            int parameterIdOrdinal = parameterReader.GetOrdinal("ParameterId");
            int parameterGroupNameOrdinal = parameterReader.GetOrdinal("ParameterGroupName");

            while (parameterReader.Read())
            {
                var parameterId = (int)parameterReader[parameterIdOrdinal];

                ParameterBase parameter;
                if (parameters.TryGetValue(parameterId, out parameter))
                {
                    // The group name is read with ToString, so a database null becomes an empty
                    // string rather than being skipped.
                    parameter.GroupIdentifiers.Add(parameterReader[parameterGroupNameOrdinal].ToString());
                }
            }
        }

        /// <summary>
        /// Adds the channel mappings for the supplied <paramref name="sessionId"/>.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="channelMappings">The channel mappings.</param>
        protected void AddChannelMappings(int sessionId, IEnumerable<KeyValuePair<string, uint>> channelMappings)
        {
            // The whole set is sent in one structured parameter; the 1000 is handed to the table
            // type, not used to split the call here.
            using (var channelTable = new ParameterChannelMappingDataTable(sessionId,  1000))
            {
                channelMappings.ForEach(channelTable.Add);

                Log.Write(LoggerEventType.Debug, string.Format("Persisting {0} parameter channel mappings", channelTable.Rows.Count));

                using (var helper = new DataHelper(ConnectionString))
                {
                    // Five minutes, since a single call carries every mapping for the session.
                    helper.CommandTimeout = 300;
                    helper.AddParameter("@pParameterChannelMappingsTable", ParameterDirection.Input, SqlDbType.Structured, channelTable);
                    helper.ExecuteNonQuery("prc_ParameterChannelMappingsBulkInsert");
                }
            }
        }

        /// <summary>
        /// Adds the group mappings for the supplied <paramref name="sessionId"/>.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="groupMappings">The group mappings.</param>
        protected void AddGroupMappings(int sessionId, IEnumerable<KeyValuePair<string, string>> groupMappings)
        {
            using (var groupTable = new ParameterGroupMappingDataTable(sessionId, 1000))
            {
                groupMappings.ForEach(groupTable.Add);

                Log.Write(LoggerEventType.Debug, string.Format("Persisting {0} parameter group mappings", groupTable.Rows.Count));

                using (var helper = new DataHelper(ConnectionString))
                {
                    helper.CommandTimeout = 300;
                    helper.AddParameter("@pParameterGroupMappingsTable", ParameterDirection.Input, SqlDbType.Structured, groupTable);
                    helper.ExecuteNonQuery("prc_ParameterGroupMappingsBulkInsert");
                }
            }
        }

        /// <summary>
        /// Bulk inserts all supplied mappings. 
        /// </summary>
        /// <param name="sessionContext">The session context.</param>
        /// <param name="channelMappings">The channel mappings (a mapping of a text eg Calc.Water.Temp to a channel eg 1.3).</param>
        /// <param name="groupMappings">The group mappings (a mapping of a text eg Calc.Water.Temp to a group eg AuxFluids).</param>
        public void AddMappings(SessionContext sessionContext, IEnumerable<KeyValuePair<string, uint>> channelMappings,
            IEnumerable<KeyValuePair<string, string>> groupMappings)
        {
            // Channel mappings are written first; if that call throws, group mappings are not
            // written.
            AddChannelMappings(sessionContext.SessionId, channelMappings);
            AddGroupMappings(sessionContext.SessionId, groupMappings);
        }
    }
}
