namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    using System.Collections.Generic;
    using System.Data;
    using PRIDETIX.SqlRace.Domain.Extensions;
    using Infrastructure.DataAccess;

    /// <summary>
    /// Reads and writes the sample count and the first and last timestamp of each channel of a
    /// session in the local file's ConfigurationSetSessionChannel table.
    /// </summary>
    internal class SqliteChannelMetaDataDal : DataAccessBase, IChannelMetaDataDal
    {
        public SqliteChannelMetaDataDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            ConnectionContext = connectionContext;
        }

        private ConnectionContextBase ConnectionContext { get; set; }

        /// <summary>
        /// Channels with no stored first timestamp have no range yet and are left out.
        /// </summary>
        public Dictionary<uint, KeyValuePair<long, TimeRange>> ReadChannelTimeRanges(int sessionId)
        {
            var channelTimeRanges = new Dictionary<uint, KeyValuePair<long, TimeRange>>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                using (var reader = helper.ExecuteDataReader(@"SELECT [ChannelId], [FirstTS], [LastTS], [SampleCount]
                    FROM [ConfigurationSetSessionChannel]
                    WHERE [SessionId] = @pSessionId"))
                {
                    var channelOrd = reader.GetOrdinal("ChannelId");
                    var firstTsOrd = reader.GetOrdinal("FirstTS");
                    var lastTsOrd = reader.GetOrdinal("LastTS");
                    var sampleCountOrd = reader.GetOrdinal("SampleCount");
                    while (reader.Read())
                    {
                        var startTime = reader.GetNullableLongValue(firstTsOrd);
                        if (!startTime.HasValue)
                        {
                            continue;
                        }

                        var endTime = reader.GetNullableLongValue(lastTsOrd) ?? startTime.Value;
                        var sampleCount = reader.GetNullableLongValue(sampleCountOrd) ?? 0;
                        channelTimeRanges[(uint)reader.GetInt64(channelOrd)] =
                            new KeyValuePair<long, TimeRange>(sampleCount, new TimeRange(startTime.Value, endTime));
                    }
                }
            }

            return channelTimeRanges;
        }

        /// <summary>
        /// Writes every channel in one transaction, replacing the range and count stored before.
        /// Read-only connections skip the write.
        /// </summary>
        public void WriteChannelTimeRanges(int sessionId, Dictionary<uint, KeyValuePair<long, TimeRange>> channelTimeRanges)
        {
            if (ConnectionContext.IsReadonly)
            {
                return;
            }

            SQLiteDataHelper.RetryQueryIfLockedOrBusy(() =>
            {
                using (var helper = new SQLiteDataHelper(ConnectionString))
                {
                    helper.OpenConnection();
                    using (var transaction = helper.BeginTransaction())
                    {
                        foreach (var channel in channelTimeRanges)
                        {
                            helper.Reset();
                            helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                            helper.AddParameter("pChannelId", ParameterDirection.Input, DbType.Int64, (long)channel.Key);
                            helper.AddParameter("pFirstTS", ParameterDirection.Input, DbType.Int64, channel.Value.Value.StartTime);
                            helper.AddParameter("pLastTS", ParameterDirection.Input, DbType.Int64, channel.Value.Value.EndTime);
                            helper.AddParameter("pSampleCount", ParameterDirection.Input, DbType.Int64, channel.Value.Key);
                            helper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetSessionChannel]
                                ([SessionId], [ChannelId], [FirstTS], [LastTS], [SampleCount])
                                VALUES (@pSessionId, @pChannelId, @pFirstTS, @pLastTS, @pSampleCount)
                                ON CONFLICT([SessionId], [ChannelId]) DO UPDATE SET
                                    [FirstTS] = excluded.[FirstTS],
                                    [LastTS] = excluded.[LastTS],
                                    [SampleCount] = excluded.[SampleCount]");
                        }

                        transaction.Commit();
                    }
                }
            });
        }
    }
}
