/*
 * Reads and writes per-session channel timing metadata through stored procedures, holding for each
 * channel a sample count paired with a TimeRange of first and last timestamps.
 * ReadChannelTimeRanges streams rows from prc_ChannelMetaDataBySessionGet into a dictionary keyed
 * by channel id. WriteChannelTimeRanges sends the same dictionary shape back as one table-valued
 * parameter to prc_ChannelMetadataBulkUpdate. The stored ConnectionContext supplies the connection
 * string for each call and the read-only flag that turns writes into no-ops.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
	using System.Collections.Generic;
	using System.Data;
	using PRIDETIX.SqlRace.Domain.Extensions;
	using Infrastructure;
	using Infrastructure.DataAccess;

    internal class SqlServerChannelMetaDataDal : DataAccessBase, IChannelMetaDataDal
	{
		public SqlServerChannelMetaDataDal(ConnectionContextBase connectionContext)
			: base(connectionContext.ConnectionString)
		{
			ConnectionContext = connectionContext;
		}

		private ConnectionContextBase ConnectionContext { get; set; }

		public Dictionary<uint, KeyValuePair<long, TimeRange>> ReadChannelTimeRanges(int sessionId)
		{
			var channelTimingRanges = new Dictionary<uint, KeyValuePair<long, TimeRange>>();
			using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
			{
				dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

				using (var reader = dataHelper.ExecuteDataReader("prc_ChannelMetaDataBySessionGet"))
				{
					// Column ordinals are looked up once before the loop instead of by name on
					// every row.
					var channelOrd = reader.GetOrdinal("ChannelId");
					var firstTsOrd = reader.GetOrdinal("FirstTS");
					var lastTsOrd = reader.GetOrdinal("LastTS");
					var sampleCountOrd = reader.GetOrdinal("SampleCount");
					while (reader.Read())
					{
						var channelId = reader.GetUIntValue(channelOrd);
						var startTime = reader.GetNullableLongValue(firstTsOrd);
						var endTime = reader.GetNullableLongValue(lastTsOrd);

						// Dictionary.Add throws if the procedure returns the same ChannelId twice.
						// A channel with no FirstTS has no range yet and is left out; a row with
						// FirstTS set must also have LastTS set.
						if (startTime.HasValue)
						{
							// The stored pair is (sample count, range); a null SampleCount is
							// stored as 0.
							channelTimingRanges.Add(channelId, new KeyValuePair<long, TimeRange>(
								reader.GetNullableLongValue(sampleCountOrd) ?? 0, new TimeRange(startTime.Value, endTime.Value)));
						}
					}
				}
			}
			return channelTimingRanges;
		}

		public void WriteChannelTimeRanges(int sessionId, Dictionary<uint, KeyValuePair<long, TimeRange>> channels)
		{
			// On a read-only connection nothing is written and no error is raised.
			if (ConnectionContext.IsReadonly)
			{
				return;
			}

			using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
			{
				using (var table = new DataTable("ChannelMetadata"))
				{
					// Rows.Add fills columns by position, so this order (SessionId, ChannelId,
					// FirstTS, LastTS, SampleCount) must match the value order below; ChannelId is
					// declared as long so every uint key fits.
					table.AddColumns(new List<ColumnNameType> 
                    {
                        new ColumnNameType
                        {
                            Name = "SessionId",
                            Type = typeof(int).FullName,
                        },
                        new ColumnNameType 
                        { 
                            Name = "ChannelId",
                            Type = typeof(long).FullName,
                        },
                         new ColumnNameType 
                         { 
                             Name = "FirstTS",
                             Type = typeof(long).FullName,
                         },
                        new ColumnNameType 
                        { 
                            Name = "LastTS",
                            Type = typeof(long).FullName,
                        },
                        new ColumnNameType 
                        { 
                            Name = "SampleCount",
                            Type = typeof(long).FullName,
                        }
                    });

					foreach (var channelId in channels.Keys)
					{
						var channelTimingRange = channels[channelId];
						table.Rows.Add(
							sessionId, 
							channelId,
							channelTimingRange.Value.StartTime,
							channelTimingRange.Value.EndTime,
							channelTimingRange.Key);
					}

					// The whole dictionary travels in one structured parameter, so every channel
					// is written by a single procedure call; an empty dictionary still makes the
					// call, with zero rows.
					dataHelper.AddParameter("pChannelMetadataTable", ParameterDirection.Input, SqlDbType.Structured, table);
					dataHelper.ExecuteNonQuery("prc_ChannelMetadataBulkUpdate");
				}
			}
		}
	}
}
