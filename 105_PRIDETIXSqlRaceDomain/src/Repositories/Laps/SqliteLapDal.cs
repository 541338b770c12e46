using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    /// <summary>
    /// Lap persistence in the local file's Lap table. A lap is known in its session by its lap
    /// number, which is how Update finds the row to change.
    /// </summary>
    internal class SqliteLapDal : DataAccessBase, ILapDal
    {
        /// <summary>
        /// Joined to Session so every lap read back carries its session GUID. Callers append their
        /// own WHERE and ORDER BY to this text.
        /// </summary>
        private const string SelectLaps = @"SELECT l.[LapId], l.[SessionId], l.[LapNumber], l.[LapName], l.[LapTriggerSource],
                       l.[LapStartTS], l.[LapFinishTS], l.[CountForFastestLap], s.[SessionGUID]
                FROM [Lap] l INNER JOIN [Session] s ON s.[SessionId] = l.[SessionId]";

        public SqliteLapDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public int Add(Lap lap)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // Insert resets the helper's parameters first, so the same code serves both the
                // single add and the batch add.
                return Insert(helper, lap);
            }
        }

        /// <summary>
        /// All laps are written in one transaction.
        /// </summary>
        public void Add(IEnumerable<Lap> laps)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // The connection is opened before the transaction so that every insert in the loop
                // runs on it.
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    // If an insert throws, Commit is never reached and disposing the uncommitted
                    // transaction rolls it back, so none of the laps are kept. An empty sequence
                    // commits an empty transaction.
                    foreach (var lap in laps)
                    {
                        Insert(helper, lap);
                    }

                    transaction.Commit();
                }
            }
        }

        public void Update(Lap lap)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // The row is found by SessionId and LapNumber, not by LapId, so the lap's Id is
                // not needed here. If no row matches, nothing changes and no error is raised.
                // Every lap of the session with that number is changed.
                AddLapParameters(helper, lap);
                helper.ExecuteNonQuery(@"UPDATE [Lap] SET
                        [LapName] = @pLapName,
                        [LapStartTS] = @pLapStartTS,
                        [LapFinishTS] = @pLapFinishTS,
                        [LapTriggerSource] = @pLapTriggerSource,
                        [CountForFastestLap] = @pCountForFastestLap
                    WHERE [SessionId] = @pSessionId AND [LapNumber] = @pLapNumber");
            }
        }

        public void Delete(Lap lap)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // Goes by LapId, so the lap must have its Id set by Insert or by a read.
                helper.AddParameter("pLapId", ParameterDirection.Input, DbType.Int32, lap.Id);
                helper.ExecuteNonQuery("DELETE FROM [Lap] WHERE [LapId] = @pLapId");
            }
        }

        /// <summary>
        /// A lap is a duplicate when its session already holds a lap with the same number and
        /// start time.
        /// </summary>
        public bool IsDuplicateLap(Lap lap)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, lap.SessionId);
                // Only session, number and start time decide; name, end time and trigger source
                // are not compared.
                helper.AddParameter("pLapNumber", ParameterDirection.Input, DbType.Int16, lap.Number);
                helper.AddParameter("pLapStartTS", ParameterDirection.Input, DbType.Int64, lap.StartTime);
                // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
                var count = (long)helper.ExecuteScalar(@"SELECT COUNT(*) FROM [Lap]
                    WHERE [SessionId] = @pSessionId AND [LapNumber] = @pLapNumber AND [LapStartTS] = @pLapStartTS");
                return count > 0;
            }
        }

        public IList<Lap> GetLaps(SessionKey sessionKey)
        {
            var laps = new List<Lap>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // Compared with SessionGUID as text, so the key's string form must match the form
                // stored.
                helper.AddParameter("pSessionKey", ParameterDirection.Input, DbType.String, sessionKey.ToString());
                // Ordered by start time, with lap number breaking ties between laps that start
                // together.
                using (var reader = helper.ExecuteDataReader(SelectLaps + " WHERE s.[SessionGUID] = @pSessionKey ORDER BY l.[LapStartTS], l.[LapNumber]"))
                {
                    AddLapsFromReader(reader, laps);
                }
            }

            return laps;
        }

        public Dictionary<int, List<Lap>> GetLaps(List<int> sessionIds)
        {
            var lapsBySession = new Dictionary<int, List<Lap>>();
            // An empty list returns at once, so the query never gets an empty IN list.
            if (sessionIds.Count == 0)
            {
                return lapsBySession;
            }

            var laps = new List<Lap>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                var names = new List<string>();
                // One parameter per id, e.g. three ids give "@pSessionId0, @pSessionId1,
                // @pSessionId2", so no id value is written into the SQL text.
                for (int i = 0; i < sessionIds.Count; i++)
                {
                    names.Add("@pSessionId" + i);
                    helper.AddParameter("pSessionId" + i, ParameterDirection.Input, DbType.Int32, sessionIds[i]);
                }

                using (var reader = helper.ExecuteDataReader(SelectLaps + " WHERE l.[SessionId] IN (" + string.Join(", ", names) + ") ORDER BY l.[SessionId], l.[LapStartTS], l.[LapNumber]"))
                {
                    AddLapsFromReader(reader, laps);
                }
            }

            // Sessions with no laps get no entry, so callers must not expect every requested id as
            // a key. The rows come sorted by session, so each list keeps start-time order.
            foreach (var lap in laps)
            {
                if (!lapsBySession.TryGetValue(lap.SessionId, out var sessionLaps))
                {
                    lapsBySession[lap.SessionId] = sessionLaps = new List<Lap>();
                }

                sessionLaps.Add(lap);
            }

            return lapsBySession;
        }

        private static int Insert(SQLiteDataHelper helper, Lap lap)
        {
            // Clears the previous lap's parameters so the names do not clash when the helper is
            // reused inside Add's loop.
            helper.Reset();
            AddLapParameters(helper, lap);
            // last_insert_rowid in the same command gives the id of this row on this connection.
            var lapId = (long)helper.ExecuteScalar(@"INSERT INTO [Lap]
                    ([SessionId], [LapNumber], [LapName], [LapStartTS], [LapTriggerSource], [CountForFastestLap], [LapFinishTS])
                    VALUES (@pSessionId, @pLapNumber, @pLapName, @pLapStartTS, @pLapTriggerSource, @pCountForFastestLap, @pLapFinishTS);
                    SELECT last_insert_rowid();");
            // The new id is written back to the caller's lap so Delete can find it later.
            lap.Id = (int)lapId;
            return lap.Id;
        }

        private static void AddLapParameters(SQLiteDataHelper helper, Lap lap)
        {
            helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, lap.SessionId);
            helper.AddParameter("pLapNumber", ParameterDirection.Input, DbType.Int16, lap.Number);
            helper.AddParameter("pLapName", ParameterDirection.Input, DbType.String, lap.Name);
            helper.AddParameter("pLapStartTS", ParameterDirection.Input, DbType.Int64, lap.StartTime);
            // A missing end time is stored as NULL, i.e. an open lap.
            helper.AddParameter("pLapFinishTS", ParameterDirection.Input, DbType.Int64, (object)lap.EndTime ?? DBNull.Value);
            // Read back as a byte in AddLapsFromReader.
            helper.AddParameter("pLapTriggerSource", ParameterDirection.Input, DbType.Int16, (short)lap.TriggerSource);
            helper.AddParameter("pCountForFastestLap", ParameterDirection.Input, DbType.Boolean, lap.CountForFastestLap);
        }

        /// <summary>
        /// An end before the start counts as an open lap, as in the server data access.
        /// </summary>
        private static void AddLapsFromReader(DbDataReader reader, IList<Lap> laps)
        {
            // Ordinals are looked up once by name, not on every row.
            var idIndex = reader.GetOrdinal("LapId");
            var sessionIdIndex = reader.GetOrdinal("SessionId");
            var numberIndex = reader.GetOrdinal("LapNumber");
            var nameIndex = reader.GetOrdinal("LapName");
            var triggerSourceIndex = reader.GetOrdinal("LapTriggerSource");
            var startTsIndex = reader.GetOrdinal("LapStartTS");
            var endTsIndex = reader.GetOrdinal("LapFinishTS");
            var countForFastestLapIndex = reader.GetOrdinal("CountForFastestLap");
            var sessionKeyIndex = reader.GetOrdinal("SessionGUID");

            while (reader.Read())
            {
                // SQLite integer columns are read as Int64 and narrowed: lap number to short,
                // trigger source to byte.
                long startTime = reader.GetInt64(startTsIndex);
                long? endTime = reader.IsDBNull(endTsIndex) ? null : reader.GetInt64(endTsIndex);
                // E.g. start 1000 and end 900 gives an open lap. An end equal to the start is
                // kept.
                if (endTime != null && endTime < startTime)
                {
                    endTime = null;
                }

                var lap = new Lap(startTime,
                                  (short)reader.GetInt64(numberIndex),
                                  (byte)reader.GetInt64(triggerSourceIndex),
                                  reader.GetStringValue(nameIndex),
                                  reader.GetBoolean(countForFastestLapIndex),
                                  endTime)
                          {
                              Id = reader.GetInt32(idIndex),
                              SessionId = reader.GetInt32(sessionIdIndex),
                              SessionKey = SessionKey.Parse(reader[sessionKeyIndex].ToString())
                          };
                laps.Add(lap);
            }
        }
    }
}
