/*
 * Buffers new row definitions in memory per session and writes them to SQLite in one transaction.
 * The write happens five seconds after the latest Add, or at once when Delete, GetItems or Flush
 * is called. Add assigns each row's primary key itself from a per-session counter seeded from the
 * database, so the caller knows the id before the row is stored. One static timer drives the
 * delayed write. One lock covers the cache, the key counters and every database access, because
 * the timer fires on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Timers;
using Timer = System.Timers.Timer;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal class SqliteRowDefinitionDal : DataAccessBase, IRowDefinitionDal
    {
        #region private members
        /// <summary>
        /// Static, so all instances share this timer and each constructor attaches its own handler.
        /// When the timer elapses, every attached instance flushes its own cache.
        /// </summary>
        private static readonly Timer FlushingTimer = new Timer();
        /// <summary>
        /// Milliseconds. Because Add stops the timer and starts it again, the write comes 5000 ms
        /// after the last Add rather than on a fixed cycle.
        /// </summary>
        private const int FlushingInterval = 5000;
        private readonly ConnectionContextBase connectionContext;
        private readonly object collectionLocker = new object();
        /// <summary>
        /// Rows added since the last flush, keyed by session id. They are not in the database yet,
        /// which is why Delete and GetItems flush first.
        /// </summary>
        private readonly Dictionary<int, List<RowDefinition>> rowDefinitionCache = new Dictionary<int, List<RowDefinition>>();
        /// <summary>
        /// Last id handed out per session; the first Add for a session seeds it from the highest
        /// stored id.
        /// </summary>
        private readonly Dictionary<int, int> rowDefinitionsPrimaryKeys = new Dictionary<int, int>();

        #endregion private members

        public SqliteRowDefinitionDal(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
            this.connectionContext = connectionContext;
            FlushingTimer.Elapsed += OnFlushingTimedEvent;
            FlushingTimer.Interval = FlushingInterval;
        }

        #region IRowDefinitionDal methods

        public int Add(RowDataDefinition item, Func<RowDataDefinition, byte[]> serializeFunction)
        {
            // Stopping here and starting again after the lock restarts the countdown, so a steady
            // stream of Adds keeps putting the write off.
            FlushingTimer.Stop();
            var rowDefinition = new RowDefinition(serializeFunction.Invoke(item));
            lock (collectionLocker)
            {
                if (rowDefinitionCache.ContainsKey(item.SessionId))
                {
                    rowDefinitionCache[item.SessionId].Add(rowDefinition);
                }
                else
                {
                    rowDefinitionCache[item.SessionId] = new List<RowDefinition> { rowDefinition };
                }
                // set primary key rowDefinition
                if (!rowDefinitionsPrimaryKeys.ContainsKey(item.SessionId))
                {
                    // Only the first Add for a session in this instance reads the database. Later
                    // Adds rely on the counter, because cached rows are not stored yet and MAX
                    // would miss them.
                    using (var helper = new SQLiteDataHelper(connectionContext.ConnectionString, false))
                    {
                        helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
                        // get database highest row definition id first time
                        rowDefinitionsPrimaryKeys[item.SessionId] = (int)(long)helper.ExecuteScalar(@"SELECT IFNULL(MAX([RowDataDefinitionId]), 0) FROM [RowDataDefinition]
                            WHERE [SessionId] = @pSessionId");
                    }
                }
                rowDefinitionsPrimaryKeys[item.SessionId]++;
                rowDefinition.Id = rowDefinitionsPrimaryKeys[item.SessionId];
                // pass primary key _row_data_definition_id_ to the caller
                item.Id = rowDefinition.Id;
            }
            FlushingTimer.Start();
            return rowDefinition.Id;
        }

        public void Delete(RowDataDefinition item)
        {
            // Cached rows are written first, so a definition added moments ago is already in the
            // table and this DELETE can match it.
            FlushRowDefinitionsCache();

            lock (collectionLocker)
            {
                // The DELETE matches on both id and session because Add numbers ids per session,
                // so the same id can occur in different sessions. The counter is not touched, so a
                // deleted id is not handed out again by this instance.
                using (var helper = new SQLiteDataHelper(connectionContext.ConnectionString, false))
                {
                    helper.AddParameter("pRowDataDefinitionId", ParameterDirection.Input, DbType.Int32, item.Id);
                    helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
                    helper.ExecuteNonQuery(@" 
                     DELETE FROM [RowDataDefinition]
                     WHERE [RowDataDefinitionId] = @pRowDataDefinitionId AND [SessionId] = @pSessionId
                ");
                }
            }
        }

        public IDictionary<uint, RowDataDefinition> GetItems(int sessionId, Func<byte[], RowDataDefinition> deserializeFunction)
        {
            // Flushing first makes rows added within the last five seconds visible to the SELECT
            // below.
            FlushRowDefinitionsCache();
            var items = new Dictionary<uint, RowDataDefinition>();
            lock (collectionLocker)
            {
                using (var helper = new SQLiteDataHelper(connectionContext.ConnectionString, false))
                {
                    helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                    using (var reader = helper.ExecuteDataReader(@"SELECT  [RowDataDefinitionId]
                    , [SessionId]
                    , [DefinitionValue]
                    , [CreateDateTime]
                    FROM [RowDataDefinition]
                    WHERE [SessionId] = @pSessionId"))
                    {
                        int idOrdinal = reader.GetOrdinal("RowDataDefinitionId");
                        int definitionValueOrdinal = reader.GetOrdinal("DefinitionValue");

                        while (reader.Read())
                        {
                            var definitionValue = (byte[])reader[definitionValueOrdinal];
                            var rowDefinition = deserializeFunction.Invoke(definitionValue);
                            // The Id comes from the table column and replaces whatever the
                            // deserializer set.
                            rowDefinition.Id = reader.GetInt32(idOrdinal);
                            // Keyed by the deserialized EntityId, not by the row id. The indexer
                            // overwrites, so if two rows share an EntityId, the one read later is
                            // kept, and without ORDER BY SQLite guarantees no particular order.
                            items[rowDefinition.EntityId] = rowDefinition;
                        }
                    }
                }
            }
            return items;
        }
        
        public void Flush()
        {
            FlushRowDefinitionsCache();
        }
        #endregion IRowDefinitionDal methods

        #region private methods

        private void FlushRowDefinitionsCache()
        {
            lock (collectionLocker)
            {
                // With nothing to write, this return avoids opening a connection and a transaction
                // on each timer event or read.
                if (rowDefinitionCache.Count == 0)
                {
                    return;
                }
                // All cached rows for every session go through one transaction inside QueryRetry.
                // A failed attempt is rolled back completely, so a retry writes the whole batch
                // again rather than continuing from where it stopped.
                SQLiteDataHelper.QueryRetry(() =>
                {
                    using (var helper = new SQLiteDataHelper(connectionContext.ConnectionString, false))
                    {
                        helper.OpenConnection();
                        using (var transaction = helper.BeginTransaction())
                        {
                            try
                            {
                                foreach (var sessionId in rowDefinitionCache.Keys)
                                {
                                    foreach (var rowDefinition in rowDefinitionCache[sessionId])
                                    {
                                        helper.AddParameter("pId", ParameterDirection.Input, DbType.Int32, rowDefinition.Id);
                                        helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                                        helper.AddParameter("pDefinitionValue", ParameterDirection.Input, DbType.Binary, rowDefinition.SerializedRowDefinition);
                                        // Each row gets the UTC time of its own insert, so rows in
                                        // one batch can differ slightly in CreateDateTime.
                                        helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
                                        helper.ExecuteNonQuery(@"INSERT INTO [RowDataDefinition]
                            (   
                                  [RowDataDefinitionId]
                                , [SessionId]
                                , [DefinitionValue]
                                , [CreateDateTime]
                            )
                            VALUES
                            (   
                                  @pId
                                , @pSessionId
                                , @pDefinitionValue
                                , @pCreateDateTime
                            );");
                                    }
                                }
                                transaction.Commit();
                            }
                            catch (Exception)
                            {
                                // Rolled back and rethrown so QueryRetry sees this failure.
                                transaction.Rollback();
                                throw;
                            }
                        };
                    }
                }, 5, 500);

                // The cache is cleared once the batch has been written or every retry has failed.
                rowDefinitionCache.Clear();
            }
        }

        private void OnFlushingTimedEvent(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer resets itself by default, so it is stopped before the flush to
            // keep it from firing again until the next Add starts it.
            FlushingTimer.Stop();
            FlushRowDefinitionsCache();
        }

        #endregion private methods
    }
}
