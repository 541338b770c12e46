using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The parameters and channels of a configuration set in a server database: ConfigurationSetParameter
    /// rows, ConfigurationSetChannel rows, the channel of each parameter in
    /// ConfigurationSetChannelParameter and its groups in ConfigurationSetParameterGroupParameter.
    /// This version reads and writes the columns of schemas before 1.49.
    /// </summary>
    internal class SqlServerParameterDal : DataAccessBase, IParameterDal
    {
        /// <summary>
        /// Three result sets in this order, read by ReadItems: parameters, channels, group names.
        /// {1} takes the detail columns and {2} an extra parameter filter, which narrows only the
        /// first set. The channel set has one row per linked parameter, and one row with a NULL
        /// ParameterId for a channel linked to none.
        /// </summary>
        private const string SelectParameters = @"SELECT p.[ConfigurationSetId], p.[ParameterId], p.[ParameterIdentifier], p.[ParameterName], p.[ParameterDescription],
                p.[LowerLimit], p.[UpperLimit], p.[OffsetValue], p.[BitMask], p.[ErrorMask], p.[LowerWarningLimit], p.[UpperWarningLimit],
                p.[ConversionName], p.[LanguageType], p.[FunctionCode], p.[Discriminator]{1}
            FROM [ConfigurationSetParameter] p WHERE p.[ConfigurationSetId] IN ({0}){2} ORDER BY p.[ParameterId];
            SELECT cp.[ParameterId], c.[ChannelId], c.[ChannelName], c.[DataTypeId], c.[ChannelSourceId], c.[Interval]
            FROM [ConfigurationSetChannel] c
            LEFT JOIN [ConfigurationSetChannelParameter] cp ON cp.[ConfigurationSetId] = c.[ConfigurationSetId] AND cp.[ChannelId] = c.[ChannelId]
            WHERE c.[ConfigurationSetId] IN ({0});
            SELECT gp.[ParameterId], g.[ParameterGroupName]
            FROM [ConfigurationSetParameterGroupParameter] gp
            INNER JOIN [ConfigurationSetParameterGroup] g ON g.[ParameterGroupId] = gp.[ParameterGroupId]
            INNER JOIN [ConfigurationSetApplicationGroup] a ON a.[ApplicationGroupId] = g.[ApplicationGroupId]
            WHERE a.[ConfigurationSetId] IN ({0})";

        public SqlServerParameterDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Whether the schema has the parameter columns added in 1.49: application name, byte order,
        /// bit shift, format override and units.
        /// </summary>
        protected virtual bool HasDetailColumns => false;

        /// <summary>
        /// The order fixes the reader ordinals: ApplicationName 16, ByteOrder 17, BitShift 18,
        /// FormatOverride 19, Units 20. Each name must also match the "p" + name parameter that
        /// AddParameterValues adds.
        /// </summary>
        private static readonly string[] DetailColumns = { "ApplicationName", "ByteOrder", "BitShift", "FormatOverride", "Units" };

        /// <summary>
        /// Text for one result set batch (parameters, channels with their parameter, group names
        /// of parameters) of the configuration sets in {0}; ReadItems reads it.
        /// </summary>
        internal string SelectItems(string configurationSetIds, string parameterFilter = "")
        {
            // With detail columns the {1} slot becomes ", p.[ApplicationName], p.[ByteOrder],
            // p.[BitShift], p.[FormatOverride], p.[Units]"; without them it is empty.
            return string.Format(SelectParameters, configurationSetIds, DetailColumnList(", p.[{0}]"), parameterFilter);
        }

        /// <summary>
        /// Writes through the given helper, so the rows join the caller's transaction. A parameter
        /// is linked to the channels and groups the mappings give for its identifier, or, when they
        /// give none, to its own channel ids and group identifiers.
        /// </summary>
        public void AddParameters(int id, InsertMode insertMode, IEnumerable<ParameterBase> items, List<KeyValuePair<string, uint>> channelMappings, List<KeyValuePair<string, string>> groupMappinngs, IDataHelper dataHelper)
        {
            foreach (var parameter in items)
            {
                dataHelper.Reset();
                AddParameterValues(dataHelper, id, parameter);
                // Columns and values are built from the same lists in the same order, so the n-th
                // column gets the n-th value; "[Units]" pairs with "@pUnits".
                var columns = "[ConfigurationSetId], [ParameterIdentifier], [ParameterName], [ParameterDescription], [LowerLimit], [UpperLimit], [OffsetValue], [BitMask], [ErrorMask], [LowerWarningLimit], [UpperWarningLimit], [ConversionName], [LanguageType], [FunctionCode], [Discriminator]" + DetailColumnList(", [{0}]");
                var values = "@pConfigurationSetId, @pParameterIdentifier, @pParameterName, @pParameterDescription, @pLowerLimit, @pUpperLimit, @pOffsetValue, @pBitMask, @pErrorMask, @pLowerWarningLimit, @pUpperWarningLimit, @pConversionName, @pLanguageType, @pFunctionCode, @pDiscriminator" + DetailColumnList(", @p{0}");
                // SCOPE_IDENTITY is cast to bigint, so the scalar is a boxed long. It is unboxed
                // as long before narrowing to int.
                parameter.Id = (int)(long)dataHelper.ExecuteScalar("INSERT INTO [ConfigurationSetParameter] (" + columns + ") VALUES (" + values + "); SELECT CAST(SCOPE_IDENTITY() AS bigint);", CommandType.Text);

                // Null mappings, or mappings with no entry for this identifier, fall back to the
                // parameter's own channel ids.
                var channelIds = channelMappings?.Where(m => m.Key == parameter.Identifier).Select(m => m.Value).ToList();
                if (channelIds == null || channelIds.Count == 0)
                {
                    // Only a Parameter carries channel ids; any other ParameterBase gets none.
                    channelIds = (parameter as Parameter)?.ChannelIds.ToList() ?? new List<uint>();
                }
                // Distinct drops repeats within this list, and NOT EXISTS skips links already in
                // the table, so each (set, channel, parameter) link is stored once.
                foreach (var channelId in channelIds.Distinct())
                {
                    dataHelper.Reset();
                    dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                    // A uint channel id always fits in Int64, up to 4294967295.
                    dataHelper.AddParameter("pChannelId", ParameterDirection.Input, DbType.Int64, (long)channelId);
                    dataHelper.AddParameter("pParameterId", ParameterDirection.Input, DbType.Int32, parameter.Id);
                    dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetChannelParameter] ([ConfigurationSetId], [ChannelId], [ParameterId])
                        SELECT @pConfigurationSetId, @pChannelId, @pParameterId
                        WHERE NOT EXISTS (SELECT 1 FROM [ConfigurationSetChannelParameter]
                            WHERE [ConfigurationSetId] = @pConfigurationSetId AND [ChannelId] = @pChannelId AND [ParameterId] = @pParameterId)", CommandType.Text);
                }

                var groupNames = groupMappinngs?.Where(m => m.Key == parameter.Identifier).Select(m => m.Value).ToList();
                if (groupNames == null || groupNames.Count == 0)
                {
                    groupNames = parameter.GroupIdentifiers ?? new List<string>();
                }
                foreach (var groupName in groupNames.Distinct())
                {
                    dataHelper.Reset();
                    dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                    dataHelper.AddParameter("pParameterId", ParameterDirection.Input, DbType.Int32, parameter.Id);
                    dataHelper.AddParameter("pGroupName", ParameterDirection.Input, DbType.String, groupName);
                    // Looks the group up by name among the application groups of this set. A name
                    // with no group inserts nothing, and a name matching groups in several
                    // application groups links to each of them.
                    dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetParameterGroupParameter] ([ParameterId], [ParameterGroupId])
                        SELECT @pParameterId, g.[ParameterGroupId]
                        FROM [ConfigurationSetParameterGroup] g
                        INNER JOIN [ConfigurationSetApplicationGroup] a ON a.[ApplicationGroupId] = g.[ApplicationGroupId]
                        WHERE a.[ConfigurationSetId] = @pConfigurationSetId AND g.[ParameterGroupName] = @pGroupName
                        AND NOT EXISTS (SELECT 1 FROM [ConfigurationSetParameterGroupParameter] p
                            WHERE p.[ParameterId] = @pParameterId AND p.[ParameterGroupId] = g.[ParameterGroupId])", CommandType.Text);
                }
            }
        }

        /// <summary>
        /// Each channel replaces any row with the same set and channel id, so adding a channel
        /// twice leaves its last values.
        /// </summary>
        public void AddChannels(int id, InsertMode insertMode, IEnumerable<IChannel> channels, IDataHelper dataHelper)
        {
            foreach (var channel in channels)
            {
                dataHelper.Reset();
                dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                dataHelper.AddParameter("pChannelId", ParameterDirection.Input, DbType.Int64, (long)channel.Id);
                dataHelper.AddParameter("pChannelName", ParameterDirection.Input, DbType.String, channel.Name ?? string.Empty);
                dataHelper.AddParameter("pDataTypeId", ParameterDirection.Input, DbType.Int16, (short)channel.DataType);
                dataHelper.AddParameter("pChannelSourceId", ParameterDirection.Input, DbType.Int16, (short)channel.DataSource);
                dataHelper.AddParameter("pInterval", ParameterDirection.Input, DbType.Int64, channel.Interval);
                dataHelper.ExecuteNonQuery(@"DELETE FROM [ConfigurationSetChannel] WHERE [ConfigurationSetId] = @pConfigurationSetId AND [ChannelId] = @pChannelId;
                    INSERT INTO [ConfigurationSetChannel] ([ConfigurationSetId], [ChannelId], [ChannelName], [DataTypeId], [ChannelSourceId], [Interval])
                    VALUES (@pConfigurationSetId, @pChannelId, @pChannelName, @pDataTypeId, @pChannelSourceId, @pInterval)", CommandType.Text);
            }
        }

        public List<ParameterBase> GetItems(int id, out Dictionary<uint, IChannel> channels, bool decrypt)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                using (var reader = helper.ExecuteDataReader(SelectItems("@pConfigurationSetId"), CommandType.Text))
                {
                    return ReadItems(reader, out channels, decrypt);
                }
            }
        }

        /// <summary>
        /// Only the named parameters are returned; the channels are all those of the configuration
        /// set.
        /// </summary>
        public List<ParameterBase> GetItems(int id, IEnumerable<string> parameterIdentifiers, out Dictionary<uint, IChannel> channels, bool decrypt)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                // One parameter per identifier: two identifiers give " AND p.[ParameterIdentifier]
                // IN (@pIdentifier0, @pIdentifier1)". Substring(1) drops the '@' for the
                // parameter's own name.
                var names = new List<string>();
                foreach (var identifier in parameterIdentifiers)
                {
                    names.Add("@pIdentifier" + names.Count);
                    helper.AddParameter(names[names.Count - 1].Substring(1), ParameterDirection.Input, DbType.String, identifier);
                }

                var filter = names.Count == 0 ? " AND 0" : " AND p.[ParameterIdentifier] IN (" + string.Join(", ", names) + ")";
                using (var reader = helper.ExecuteDataReader(SelectItems("@pConfigurationSetId", filter), CommandType.Text))
                {
                    return ReadItems(reader, out channels, decrypt);
                }
            }
        }

        /// <summary>
        /// Reads the three result sets of SelectItems. The file holds no encrypted parameter
        /// values, so decrypt changes nothing here.
        /// </summary>
        public List<ParameterBase> ReadItems(DbDataReader reader, out Dictionary<uint, IChannel> channels, bool decrypt)
        {
            // Parameter rows come first but need channels and groups from later result sets. The
            // forward-only reader only exposes a row while it is current, so each row's values are
            // captured in a factory and built afterwards.
            var rows = new List<(int ParameterId, Func<List<uint>, List<string>, ParameterBase> Create)>();
            while (reader.Read())
            {
                rows.Add((reader.GetInt32(1), ReadParameter(reader)));
            }

            channels = new Dictionary<uint, IChannel>();
            var channelIds = new Dictionary<int, List<uint>>();
            var parameterChannels = new Dictionary<int, List<Channel>>();
            // Moves to the channel set; the result sets must stay in the order of
            // SelectParameters.
            reader.NextResult();
            while (reader.Read())
            {
                var channel = new Channel((uint)reader.GetInt64(1), reader.GetString(2), reader.GetInt64(5),
                                          (DataType)reader.GetInt16(3), (ChannelDataSourceType)reader.GetInt16(4));
                // A channel linked to several parameters arrives once per link, and a new Channel
                // is built each time. The dictionary keeps the last one, and each parameter gets
                // its own instance.
                channels[channel.Id] = channel;
                // A NULL ParameterId is a channel with no parameter: it is kept in channels but
                // attached to none.
                if (!reader.IsDBNull(0))
                {
                    Append(channelIds, reader.GetInt32(0), channel.Id);
                    Append(parameterChannels, reader.GetInt32(0), channel);
                }
            }

            var groups = new Dictionary<int, List<string>>();
            reader.NextResult();
            while (reader.Read())
            {
                Append(groups, reader.GetInt32(0), reader.GetString(1));
            }

            var parameters = new List<ParameterBase>();
            foreach (var row in rows)
            {
                // Parameters without links get empty lists, never null.
                var parameter = row.Create(channelIds.TryGetValue(row.ParameterId, out var ids) ? ids : new List<uint>(),
                                           groups.TryGetValue(row.ParameterId, out var names) ? names : new List<string>());
                parameter.Id = row.ParameterId;
                // Only Parameter instances get Channel objects attached; a VirtualParameter keeps
                // none.
                if (parameter is Parameter withChannels && parameterChannels.TryGetValue(row.ParameterId, out var attached))
                {
                    attached.ForEach(withChannels.AddChannel);
                }

                parameters.Add(parameter);
            }

            return parameters;
        }

        /// <summary>
        /// Reads every column now, while the reader is on this row. The returned factory needs only
        /// the channel ids and group names.
        /// </summary>
        private Func<List<uint>, List<string>, ParameterBase> ReadParameter(DbDataReader reader)
        {
            var identifier = reader.GetString(2);
            var name = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
            var description = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
            var lowerLimit = reader.GetDouble(5);
            var upperLimit = reader.GetDouble(6);
            var offsetValue = reader.GetDouble(7);
            // Masks are stored as Int64 and narrowed back, so 0xFFFFFFFF round-trips as
            // 4294967295.
            var bitMask = (uint)reader.GetInt64(8);
            var errorMask = (uint)reader.GetInt64(9);
            var lowerWarningLimit = reader.GetDouble(10);
            var upperWarningLimit = reader.GetDouble(11);
            var conversionName = reader.IsDBNull(12) ? string.Empty : reader.GetString(12);
            // A NULL discriminator is read as a plain Parameter.
            var discriminator = reader.IsDBNull(15) ? ParameterType.Parameter : (ParameterType)reader.GetInt16(15);
            // A NULL language type, as AddParameterValues writes for non-virtual parameters, reads
            // as the enum's default.
            var languageType = reader.IsDBNull(13) ? default : (LanguageType)reader.GetInt16(13);
            var functionCode = reader.IsDBNull(14) ? string.Empty : reader.GetString(14);
            var applicationName = string.Empty;
            short bitShift = 0;
            short? byteOrder = null;
            string formatOverride = null;
            string units = null;
            // Ordinals 16 to 20 exist only when SelectItems appended the detail columns.
            if (HasDetailColumns)
            {
                applicationName = reader.IsDBNull(16) ? string.Empty : reader.GetString(16);
                byteOrder = reader.IsDBNull(17) ? null : reader.GetInt16(17);
                bitShift = reader.IsDBNull(18) ? (short)0 : reader.GetInt16(18);
                formatOverride = reader.IsDBNull(19) ? null : reader.GetString(19);
                units = reader.IsDBNull(20) ? null : reader.GetString(20);
            }

            return (ids, groupIdentifiers) =>
            {
                ParameterBase parameter = discriminator == ParameterType.VirtualParameter
                    ? new VirtualParameter(identifier, name, description, upperLimit, lowerLimit, upperWarningLimit, lowerWarningLimit,
                                           offsetValue, conversionName, bitMask, errorMask, functionCode, languageType, applicationName, groupIdentifiers)
                    : new Parameter(identifier, name, description, upperLimit, lowerLimit, upperWarningLimit, lowerWarningLimit,
                                    offsetValue, bitMask, errorMask, conversionName, groupIdentifiers, ids, applicationName);
                if (HasDetailColumns)
                {
                    parameter.BitShift = bitShift;
                    // ByteOrder and Unit are set only from non-NULL columns, leaving the
                    // constructor's values otherwise.
                    if (byteOrder.HasValue)
                    {
                        parameter.ByteOrder = (ByteOrderType)byteOrder.Value;
                    }

                    parameter.FormatOverride = formatOverride;
                    if (units != null)
                    {
                        parameter.Unit = units;
                    }
                }

                return parameter;
            };
        }

        private void AddParameterValues(IDataHelper dataHelper, int id, ParameterBase parameter)
        {
            var virtualParameter = parameter as VirtualParameter;
            dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
            dataHelper.AddParameter("pParameterIdentifier", ParameterDirection.Input, DbType.String, parameter.Identifier);
            dataHelper.AddParameter("pParameterName", ParameterDirection.Input, DbType.String, parameter.Name ?? string.Empty);
            dataHelper.AddParameter("pParameterDescription", ParameterDirection.Input, DbType.String, parameter.Description ?? string.Empty);
            dataHelper.AddParameter("pLowerLimit", ParameterDirection.Input, DbType.Double, parameter.MinimumValue);
            dataHelper.AddParameter("pUpperLimit", ParameterDirection.Input, DbType.Double, parameter.MaximumValue);
            dataHelper.AddParameter("pOffsetValue", ParameterDirection.Input, DbType.Double, parameter.OffsetValue);
            dataHelper.AddParameter("pBitMask", ParameterDirection.Input, DbType.Int64, (long)parameter.DataBitMask);
            dataHelper.AddParameter("pErrorMask", ParameterDirection.Input, DbType.Int64, (long)parameter.ErrorBitmask);
            dataHelper.AddParameter("pLowerWarningLimit", ParameterDirection.Input, DbType.Double, parameter.WarningMinimumValue);
            dataHelper.AddParameter("pUpperWarningLimit", ParameterDirection.Input, DbType.Double, parameter.WarningMaximumValue);
            dataHelper.AddParameter("pConversionName", ParameterDirection.Input, DbType.String, (object)parameter.ConversionFunctionName ?? DBNull.Value);
            // Language type and function code are NULL unless the parameter is a VirtualParameter.
            dataHelper.AddParameter("pLanguageType", ParameterDirection.Input, DbType.Int16, (object)(short?)virtualParameter?.LanguageType ?? DBNull.Value);
            dataHelper.AddParameter("pFunctionCode", ParameterDirection.Input, DbType.String, (object)virtualParameter?.FunctionCode ?? DBNull.Value);
            dataHelper.AddParameter("pDiscriminator", ParameterDirection.Input, DbType.Int16, (short)parameter.ParameterType);
            if (HasDetailColumns)
            {
                dataHelper.AddParameter("pApplicationName", ParameterDirection.Input, DbType.String, parameter.ApplicationName ?? string.Empty);
                dataHelper.AddParameter("pByteOrder", ParameterDirection.Input, DbType.Int16, (short)parameter.ByteOrder);
                dataHelper.AddParameter("pBitShift", ParameterDirection.Input, DbType.Int16, parameter.BitShift);
                dataHelper.AddParameter("pFormatOverride", ParameterDirection.Input, DbType.String, (object)parameter.FormatOverride ?? DBNull.Value);
                dataHelper.AddParameter("pUnits", ParameterDirection.Input, DbType.String, (object)parameter.Unit ?? DBNull.Value);
            }
        }

        private string DetailColumnList(string format)
        {
            return HasDetailColumns ? string.Concat(DetailColumns.Select(c => string.Format(format, c))) : string.Empty;
        }

        /// <summary>
        /// Starts a list on the first value for a key.
        /// </summary>
        private static void Append<TKey, TValue>(Dictionary<TKey, List<TValue>> lists, TKey key, TValue value)
        {
            if (!lists.TryGetValue(key, out var list))
            {
                lists[key] = list = new List<TValue>();
            }

            list.Add(value);
        }
    }
}
