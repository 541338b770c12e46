/*
 * Persists and loads laps on SQL Server, each method opening its own DataHelper and calling a
 * stored procedure, except the duplicate check, which runs an inline count query. Inserts write
 * the new id back to the lap; updates send the same fields without the id, and deletes send only
 * the id. Both read paths, by one session key or by a list of session ids, share
 * AddLapsFromReader, which builds Lap objects and clears any finish time that comes before the
 * start.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Laps
{
    internal class SqlServerLapDal : DataAccessBase, ILapDal
    {
        public SqlServerLapDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public int Add(Lap lap)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, lap.SessionId);
                dh.AddParameter("pLapNumber", ParameterDirection.Input, SqlDbType.SmallInt, lap.Number);
                dh.AddParameter("pLapName", ParameterDirection.Input, SqlDbType.NVarChar, lap.Name);
                dh.AddParameter("pLapStartTS", ParameterDirection.Input, SqlDbType.BigInt, lap.StartTime);
                dh.AddParameter("pLapFinishTS", ParameterDirection.Input, SqlDbType.BigInt, lap.EndTime);
                dh.AddParameter("pCountForFastestLap", ParameterDirection.Input, SqlDbType.Bit, lap.CountForFastestLap);
                // The trigger source byte is wrapped in a one-byte array to match the Binary
                // parameter type.
                dh.AddParameter("pLapTriggerSource", ParameterDirection.Input, SqlDbType.Binary, new byte[] { lap.TriggerSource });
                var newIdParam = dh.AddParameter("pLapId", ParameterDirection.Output, SqlDbType.Int, 32, 0);
                dh.ExecuteNonQuery("prc_LapInsert");
                // The id assigned by prc_LapInsert comes back through the output parameter and is
                // stored on the lap before being returned.
                lap.Id = (int)newIdParam.Value;
                return lap.Id;
            }
        }

        public void Update(Lap lap)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                // Unlike Add, no id is sent; only the session, number, name, times, trigger source
                // and fastest-lap flag reach prc_LapUpdate.
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, lap.SessionId);
                dh.AddParameter("pLapNumber", ParameterDirection.Input, SqlDbType.SmallInt, lap.Number);
                dh.AddParameter("pLapName", ParameterDirection.Input, SqlDbType.NVarChar, lap.Name);
                dh.AddParameter("pLapStartTS", ParameterDirection.Input, SqlDbType.BigInt, lap.StartTime);
                dh.AddParameter("pLapFinishTS", ParameterDirection.Input, SqlDbType.BigInt, lap.EndTime);
                dh.AddParameter("pLapTriggerSource", ParameterDirection.Input, SqlDbType.Binary, new byte[] { lap.TriggerSource });
                dh.AddParameter("pCountForFastestLap", ParameterDirection.Input, SqlDbType.Bit, lap.CountForFastestLap);
                dh.ExecuteNonQuery("prc_LapUpdate");
            }
        }

        public void Delete(Lap lap)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                // Only the id is sent, so the lap must already carry the id set by Add or by a
                // read.
                dh.AddParameter("pLapId", ParameterDirection.Input, SqlDbType.Int, lap.Id);
                dh.ExecuteNonQuery("prc_LapDelete");
            }
        }

        public IList<Lap> GetLaps(SELNEVO.Core.SessionKey sessionKey)
        {
            IList<Lap> laps = new List<Lap>();
            using (var dh = new DataHelper(ConnectionString))
            {
                // The session key is turned into a Guid by an explicit cast to fit the
                // UniqueIdentifier parameter.
                dh.AddParameter("pSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, (Guid)sessionKey);
                using (var reader = dh.ExecuteDataReader("prc_LapBySessionGet"))
                {
                    AddLapsFromReader(reader, laps);
                }
            }
            return laps;
        }

        private void AddLapsFromReader(DbDataReader reader, IList<Lap> laps)
        {
            var idIndex = reader.GetOrdinal("LapId");
            var sessionIdIndex = reader.GetOrdinal("SessionId");
            var numberIndex = reader.GetOrdinal("LapNumber");
            var nameIndex = reader.GetOrdinal("LapName");
            var triggerSourceIndex = reader.GetOrdinal("LapTriggerSource");
            var startTsIndex = reader.GetOrdinal("LapStartTS");
            var endTsIndex = reader.GetOrdinal("LapFinishTS");
            var countForFastestLapIndex = reader.GetOrdinal("CountForFastestLap");

            while (reader.Read())
            {
                long startTime = (long)reader[startTsIndex];
                // A DBNull finish time becomes null instead of being unboxed, which would throw.
                long? endTime = reader.IsDBNull(endTsIndex) ? null : (long?)reader[endTsIndex];
                // A finish earlier than the start counts as missing: start 1000 with finish 900
                // gives a null end time, while a finish equal to the start is kept.
                if (endTime != null && endTime < startTime)
                {
                    // the lap does not have an end time
                    endTime = null;
                }

                // Number, trigger source and the fastest-lap flag are unboxed as short, Byte and
                // bool, so those columns must hold exactly those types and no NULLs; the name is
                // read through GetStringValue.
                var lap = new Lap(startTime,
                                   (short)reader[numberIndex],
                                   (Byte)reader[triggerSourceIndex],
                                   reader.GetStringValue(nameIndex),
                                   (bool)reader[countForFastestLapIndex],
                                   endTime)
                             {
                                 Id = (int)reader[idIndex],
                                 SessionId = (int)reader[sessionIdIndex]
                             };
                laps.Add(lap);
            }
        }

        public Dictionary<int, List<Lap>> GetLaps(List<int> sessionIds)
        {
            var laps = new List<Lap>();
            using (DataTable dt = new DataTable())
            {
                // The column is added without a type, which makes it a string column, and each
                // session id becomes one row.
                dt.Columns.Add("SessionId");
                foreach (var sessionId in sessionIds)
                {
                    dt.Rows.Add(sessionId);
                }
                using (var dh = new DataHelper(ConnectionString))
                {
                    dh.AddParameter("pSessionIdList", ParameterDirection.Input, SqlDbType.Structured, dt);
                    using (var reader = dh.ExecuteDataReader("prc_LapsBySessionsGet"))
                    {
                        AddLapsFromReader(reader, laps);
                    }
                }
            }
            // Laps are grouped by SessionId, so a requested session with no laps has no key in the
            // dictionary rather than an empty list.
            return laps.GroupBy(l => l.SessionId).ToDictionary(g => g.Key, g => g.ToList());
        }

        public void Add(IEnumerable<Lap> laps)
        {
            // Each lap is inserted by its own call to Add, with its own connection and procedure
            // call; nothing here joins them into one transaction.
            foreach (var lap in laps)
            {
                Add(lap);
            }
        }

        public bool IsDuplicateLap(Lap lap)
        {
            using (var dh = new SqlServerDataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, lap.SessionId);
                dh.AddParameter("pLapNumber", ParameterDirection.Input, SqlDbType.SmallInt, lap.Number);
                dh.AddParameter("pLapStartTS", ParameterDirection.Input, SqlDbType.BigInt, lap.StartTime);
                // COUNT(*) comes back as an int, so the cast holds; any stored row with the same
                // session, lap number and start time makes the lap a duplicate.
                return (int)dh.ExecuteScalar(@"SELECT COUNT(*) FROM [Lap]
                    WHERE [SessionId] = @pSessionId AND [LapNumber] = @pLapNumber AND [LapStartTS] = @pLapStartTS", CommandType.Text) > 0;
            }
        }
    }
}
