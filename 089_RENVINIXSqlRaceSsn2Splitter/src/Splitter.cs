/*
 * Copies one session out of an input SQLite ssn2 database into a new output database, along with
 * the blob files that belong to it. Split first reads the session's configuration set ids. From
 * those it reads the application group ids, and it also reads the session's data stream GUIDs and
 * the GUID of every session in the input. ReadInputSchema then records each input table's schema
 * and its relevant row count. CopyInputRowsToOutput copies matching rows table by table, in one
 * output transaction per table. FindFilestreamsAndWriteToDb loads matching .ssnx files into
 * DataBlobs. Progress goes through the callback: 20 before the copy, 21 to 90 during it, then 90
 * and 100.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Collections.Generic;
using System.Data.SQLite;
using System;
using System.Data;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Database;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using System.Runtime.CompilerServices;
using PRIDETIX.SqlRace.Common;
using System.IO;

namespace RENVINIX.SqlRace.Ssn2Splitter
{
    internal class Splitter
    {
        internal static readonly List<string> TablesKeyedBySessionId = new List<string>() {
            "ApplicationGroupRda",
            "ConfigurationSetSessionChannel",
            "ConstantAttributeBigintValue",
            "ConstantAttributeBitValue",
            "ConstantAttributeDatetime2Value",
            "ConstantAttributeFloatValue",
            "ConstantAttributeNVarcharValue",
            "ConstantDataItem",
            "DataStream",
            "Lap",
            "Marker",
            "RowDataDefinition",
            "ScalarDataDefinition",
            "Session",
            "SessionAttributeBigintValue",
            "SessionAttributeBitValue",
            "SessionAttributeDatetime2Value",
            "SessionAttributeFloatValue",
            "SessionAttributeNVarcharValue",
            "SessionConfigurationSet",
            "SessionDataItem",
            "SessionUnlockList",
            "Statistics"
        };

        /// <summary>
        /// One-entry list of table names, kept apart from the session-id list.
        /// </summary>
        internal static readonly List<string> TablesKeyedBySessionKey = new List<string>() {
            "Audit",
        };

        internal static readonly List<string> TablesKeyedByConfigurationId = new List<string>() {
            "ConfigurationSet",
            "ConfigurationSetApplicationGroup",
            "ConfigurationSetChannel",
            "ConfigurationSetChannelParameter",
            "ConfigurationSetErrorDefinition",
            "ConfigurationSetEventDefinition",
            "ConfigurationSetEventDefinition",
            "ConfigurationSetFormulaConversion",
            "ConfigurationSetParameter",
            "ConfigurationSetRationalConversion",
            "ConfigurationSetTableConversion",
            "ConfigurationSetTextConversion"
        };

        internal static readonly List<string> TablesKeyedByApplicationGroupId = new List<string>() {
            "ConfigurationSetParameterGroup",
        };

        internal static readonly List<string> TablesKeyedByFilestreamGuid = new List<string>() {
            "DataBlobs"
        };

        /// <summary>
        /// CopyInputRowsToOutput skips tables with these names, so none of their rows are copied,
        /// though ReadInputSchema still counts their rows into the schema.
        /// </summary>
        public static readonly List<string> TablesToBeSkippedInDataCopy = new List<string>() {
            "DBM_DBVersion",
            "SessionAssociate",
            "VersionInfo"
        };

        /// <summary>
        /// Maps a parsed session key plus the input database file name to the directory searched
        /// for .ssnx files.
        /// </summary>
        private readonly ISqliteRootPathMapper sqliteRootPathMapper;
        /// <summary>
        /// Receives whole-number percentages; Split and notifyOfProgress call it, and
        /// Ssn2SessionExporter reports 2 and 5 before Split starts.
        /// </summary>
        private readonly Action<int> progressCallback;

        /// <summary>
        /// The row copy is reported within 20..90, leaving 0..20 for setup and 90..100 for the end
        /// of Split.
        /// </summary>
        private const int CopyProgressStart = 20;
        private const int CopyProgressEnd = 90;

        public Splitter(ISqliteRootPathMapper sqliteRootPathMapper, Action<int> progressCallback)
        {
            this.sqliteRootPathMapper = sqliteRootPathMapper;
            this.progressCallback = progressCallback;
        }

        /// <summary>
        /// The order matters: application group ids are filtered by the configuration set ids, so
        /// those must be read first. The schema's row counts need all the id and GUID lists before
        /// any copy begins. outputSsn2Path receives the file being written (the exporter passes its
        /// partial path).
        /// </summary>
        public void Split(Int64 sessionId, string sessionGuid, string inputConnectionString, string outputSsn2Path)
        {
            string outputConnectionString = DbUtils.CreateSQLiteConnectionString(outputSsn2Path);

            List<Int64> configurationSetIds = GetConfigurationSetIds(inputConnectionString, sessionId);
            List<Int64> applicationGroupIds = GetApplicationGroupIds(inputConnectionString, configurationSetIds);

            List<string> filestreamGuids = GetFilestreamGUIDs(inputConnectionString, sessionId);
            // Returns the GUID of every session in the input, not only the exported one; blob
            // matching later narrows this down by data stream GUID.
            List<string> sessionKeys = GetSessionKeys(inputConnectionString);

            // 5 - 20%
            DatabaseSchema schema = ReadInputSchema(inputConnectionString, sessionId, sessionGuid, configurationSetIds, applicationGroupIds, filestreamGuids);
            
            // Marks the end of the schema scan just before the copy, which starts its own reports
            // at 21.
            progressCallback(CopyProgressStart);

            CopyInputRowsToOutput(inputConnectionString, outputConnectionString, schema, sessionId, sessionGuid, configurationSetIds, applicationGroupIds, filestreamGuids);

            // Runs after the row copy, so DataBlobs rows are added to an output file whose tables
            // are already in place.
            FindFilestreamsAndWriteToDb(sessionKeys, inputConnectionString, outputConnectionString, filestreamGuids);

            // make sure that no sqlite resources (temp / parallelization) remain on the disk
            GC.Collect();
            // Finalizers run only after the collection above has queued them, so the two calls
            // stay in this order.
            GC.WaitForPendingFinalizers();

            // Reported even when the copy's last report stopped below 90.
            progressCallback(CopyProgressEnd);

            progressCallback(100);
        }

        /// <summary>
        /// Looks in every session's directory, but only files whose names match one of this
        /// session's data stream GUIDs are inserted. Each match gets its own output connection and
        /// one INSERT.
        /// </summary>
        private void FindFilestreamsAndWriteToDb(IEnumerable<string> sessionKeys, string inputConnectionString, string outputConnectionString, List<string> filestreamGuids)
        {
            // Get filestreams and write them to the output db as needed.
            using (var inputDataHelper = new SQLiteDataHelper(inputConnectionString))
            {
                inputDataHelper.OpenConnection();

                foreach (var sessionKey in sessionKeys)
                {
                    // Each key is parsed back from the GUID string produced by GetSessionKeys.
                    string sessionPath = sqliteRootPathMapper.GetPathForSessionId(SessionKey.Parse(sessionKey), inputDataHelper.FileName);

                    // If it's a database only context, then there's no File Path to look for signals in.
                    if (!Directory.Exists(sessionPath))
                        continue;

                    // Only files directly in the directory with the .ssnx extension are
                    // considered; subdirectories are not searched.
                    var filestreams = Directory.GetFiles(sessionPath, "*.ssnx");
                    foreach (var filestream in filestreams)
                    {
                        // The GUID for the filestream.
                        var currentFileGUID = Path.GetFileNameWithoutExtension(filestream);
                        // The comparison is an exact, case-sensitive string match. The GUIDs come
                        // from Guid.ToString(), which is lowercase with hyphens, so a file named
                        // 1a2b...-... .ssnx matches only if its name uses the same form.
                        if (filestreamGuids.Contains(currentFileGUID))
                        {
                            // A new connection is opened for every matching file and disposed
                            // after its single insert.
                            using (var outputDataHelper = new SQLiteDataHelper(outputConnectionString, 1000, createIfNotExists: true))
                            {
                                outputDataHelper.OpenConnection();
                                outputDataHelper.AddParameter("DataBlobGUID", ParameterDirection.Input, DbType.String, currentFileGUID);
                                // The whole file is read into memory and bound as one binary
                                // parameter.
                                outputDataHelper.AddParameter("Data", ParameterDirection.Input, DbType.Binary, File.ReadAllBytes(filestream));
                                outputDataHelper.ExecuteNonQuery(@"INSERT INTO DataBlobs(DataBlobGUID, Data) VALUES(@DataBlobGUID, @Data)");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps rows processed to a percentage by linear interpolation, truncated and clamped to
        /// initialProgress..progressWhenComplete. Example: 50 of 200 rows with 21..90 gives 21 +
        /// 0.25 * 69 = 38.25, so 38. The callback fires only when the value differs from
        /// previousProgress, and the result is returned so the caller can pass it back next time.
        /// </summary>
        public int notifyOfProgress(int processedRows, int totalRows, int initialProgress = 0, int progressWhenComplete = 100, int previousProgress = 0)
        {
            // Add some checks so we never call out of the 100 range.

            int progress = Math.Max(
                Math.Min((int)(initialProgress + ((double)processedRows / totalRows * (progressWhenComplete - initialProgress))), progressWhenComplete),
                initialProgress);

            // Skips repeated reports of the same percentage, which the per-row reporting in the
            // copy would otherwise produce.
            if (progress == previousProgress)
            {
                return progress;
            }

            progressCallback(progress);
            
            return progress;
        }

        /// <summary>
        /// Runs SQLite VACUUM on the output file, which rebuilds it and drops free pages.
        /// </summary>
        private void compactDatabase(string outputConnectionString)
        {
            using (var dataHelper = new SQLiteDataHelper(outputConnectionString, 1000, createIfNotExists: true))
            {
                dataHelper.OpenConnection();
                dataHelper.ExecuteNonQuery("vacuum");
            }
        }

        /// <summary>
        /// Lists every table in sqlite_master, then for each one builds a TableSchema and counts
        /// the rows a copy would select, using the same id and GUID filters the copy passes to
        /// DbUtils. The sessionKey parameter receives the session GUID from Split.
        /// </summary>
        private DatabaseSchema ReadInputSchema(string inputConnectionString, long sessionId, string sessionKey, List<long> configurationIds, List<long> applicationGroupIds, List<string> filestreamGuids)
        {
            // Keyed by TableSchema instances; the value is the relevant row count, which later
            // drives progress.
            Dictionary<TableSchema, int> schemaTextToRowsCopied = new Dictionary<TableSchema, int>();
            List<string> tableNames = new List<string>();
            using (var inputConn = new SQLiteConnection(inputConnectionString))
            {
                inputConn.Open();

                using (var inputReader = new SQLiteCommand(
                        @"
                            SELECT 
                                name 
                            FROM 
                                sqlite_master
                            WHERE 
                                type='table'
                            ORDER BY 
                                name", inputConn).ExecuteReader())
                {
                    while (inputReader.Read())
                    {
                        // Rows with a NULL name are ignored.
                        if (inputReader["name"] != DBNull.Value)
                        {
                            var name = (string)inputReader["name"];
                            tableNames.Add(name);
                        }
                    }
                }

                // Generate the DDL/DML for each table in the database
                Log.Info("Parsing input SQLite schema");
                foreach (var tableName in tableNames)
                {
                    var tableSchema = DbUtils.CreateTableSchema(inputConn, tableName);
                    var rowCount = DbUtils.CountRelevantRows(inputConn, tableName, sessionId, sessionKey, configurationIds, applicationGroupIds, filestreamGuids);
                    // Add throws if the same key instance appears twice.
                    schemaTextToRowsCopied.Add(tableSchema, rowCount);
                }
                Log.Info("OK");
            }

            // Rebuilds the dictionary in TableName order, which is the order CopyInputRowsToOutput
            // walks schema.Tables.Keys.
            schemaTextToRowsCopied = schemaTextToRowsCopied.OrderBy(x => x.Key.TableName).ToDictionary(x=>x.Key,x=>x.Value);

            return new DatabaseSchema(schemaTextToRowsCopied);
        }

        /// <summary>
        /// Opens one input and one output helper for the whole copy. For each table not in the skip
        /// list, it selects the filtered input rows and inserts them through a per-table
        /// parameterized INSERT inside one transaction. totalRows is the sum of the schema's
        /// counts, including tables that are skipped.
        /// </summary>
        private void CopyInputRowsToOutput(string inputConnectionString, string outputConnectionString, DatabaseSchema schema, long sessionId, string sessiongKey, List<long> configurationIds, List<long> applicationGroupIds, List<string> filestreamGuids) 
        {
            // Total number of rows.
            var totalRows = schema.Tables.Sum(x => x.Value);

            // Create progress number
            var processedRows  = 0;
            var previousProgress = 0;

            // Starts at 21, so the first copy report is above the 20 that Split sent just before.
            var initialProgress = CopyProgressStart + 1;
            var progressWhenCompleted = CopyProgressEnd;

            using (var inputDataHelper = new SQLiteDataHelper(inputConnectionString))
            {
                inputDataHelper.OpenConnection();

                using (var outputDataHelper = new SQLiteDataHelper(outputConnectionString, 1000, createIfNotExists: true))
                {
                    outputDataHelper.OpenConnection();

                    foreach (var tableSchema in schema.Tables.Keys)
                    {
                        // Skip over this table  because we already created it, and we don't need to insert rows into it
                        // (there are none to insert, meaning an empty db).
                        if (TablesToBeSkippedInDataCopy.Contains(tableSchema.TableName))
                            continue;

                        // Each table commits on its own, so a failure rolls back only the current
                        // table; earlier tables stay committed.
                        using (var transaction = outputDataHelper.BeginTransaction())
                        {
                            try
                            {
                                // Build the SELECT statement for this table based on the given parameters
                                var tableQuery = DbUtils.BuildSQLiteTableQuery(tableSchema, sessionId, sessiongKey,
                                    configurationIds, applicationGroupIds, filestreamGuids);

                                // Column values are read by position below, so this query must
                                // return columns in the same order as tableSchema.Columns.
                                using (var reader = inputDataHelper.ExecuteDataReader(tableQuery))
                                {
                                    // Create the insert command for this table
                                    var insertCommand = DbUtils.BuildSQLiteInsert(tableSchema, (SQLiteCommand)outputDataHelper.Command);

                                    int rowsAdded = 0;
                                    Log.Info("Adding to [{0}]", tableSchema.TableName);

                                    while (reader.Read())
                                    {
                                        // Built fresh for each row, so every row produces the same
                                        // sequence of normalized names.
                                        var usedParameterNames = new Dictionary<string, string>(tableSchema.Columns.Count);

                                        for (int i = 0; i < tableSchema.Columns.Count; i++)
                                        {
                                            // Parameter values in SQLite are prefixed with "@"
                                            var parameterName = "@" + DbUtils.GetNormalizedName(tableSchema.Columns[i].ColumnName, usedParameterNames);

                                            // Set its value within this table to the corresponding value read from the input database
                                            outputDataHelper.Command.Parameters[parameterName].Value =
                                                DbUtils.CastValueForColumn(reader[i], tableSchema.Columns[i]);
                                            // Dictionary.Add throws if normalization yields the
                                            // same parameter name twice within a row, which fails
                                            // this table and rolls it back.
                                            usedParameterNames.Add(parameterName, parameterName);
                                        }

                                        // Report progress every 100 rows
                                        if (rowsAdded % 100 == 0)
                                        {
                                            // The check runs before the insert, at rows 0, 100,
                                            // 200 and so on of each table, so processedRows counts
                                            // only rows already inserted.
                                            previousProgress = notifyOfProgress(
                                                processedRows,
                                                totalRows,
                                                initialProgress,
                                                progressWhenCompleted,
                                                previousProgress
                                            );
                                        }

                                        // The parameter values set above stay on
                                        // outputDataHelper.Command and are used by this statement.
                                        outputDataHelper.ExecuteNonQuery(insertCommand.CommandText);
                                        rowsAdded++;
                                        processedRows++;
                                    }
                                    Log.Info("Added {0} rows to {1}", rowsAdded, tableSchema.TableName);
                                }
                                transaction.Commit();
                            }
                            catch (Exception e)
                            {
                                // The table's transaction is rolled back and the exception is
                                // rethrown, stopping Split before the blob step.
                                Log.Error("unexpected exception " + e);
                                transaction.Rollback();
                                throw;
                            }
                        }

                        // Reports once more after each table, so tables with fewer than 100 rows
                        // still move the percentage.
                        previousProgress = notifyOfProgress(
                                    processedRows,
                                    totalRows,
                                    initialProgress,
                                    progressWhenCompleted,
                                    previousProgress
                                );
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a session by its GUID string and returns its SessionId, passing out its
        /// SessionIdentifier. If no row matches, it returns -1 with an empty identifier, and only
        /// the first matching row is read.
        /// </summary>
        internal Int64 GetSessionId(string inputConnectionString, string sessionGuid, out string sessionIdentifier)
        {
            Int64 sessionId = -1;
            sessionIdentifier = "";
            using (var inputConn = new SQLiteConnection(inputConnectionString))
            {
                inputConn.Open();

                var sessionIdCmd = new SQLiteCommand(@"
                              SELECT 
                                    SessionId, SessionIdentifier 
                              FROM 
                                    Session
                              WHERE
                                    SessionGUID = @sessionGuid
                              ", inputConn);

                SQLiteParameter sessionGuidParam = sessionIdCmd.CreateParameter();
                sessionGuidParam.ParameterName = "sessionGuid";
                sessionGuidParam.Direction = ParameterDirection.Input;
                sessionGuidParam.DbType = DbType.String;
                sessionGuidParam.Value = sessionGuid;
                sessionIdCmd.Parameters.Add(sessionGuidParam);

                // Find the Session ID & Session Identifier for the session GUID; read only one row
                // because Guids should be unique
                using (var sessionReader = sessionIdCmd.ExecuteReader())
                {
                    if (sessionReader.Read())
                    {
                        sessionId = sessionReader.GetInt64(sessionReader.GetOrdinal("SessionId"));
                        sessionIdentifier = sessionReader.GetString(sessionReader.GetOrdinal("SessionIdentifier"));
                    }
                }

            }
            return sessionId;
        }

        /// <summary>
        /// Returns the ApplicationGroupId of each ConfigurationSetApplicationGroup row whose
        /// configuration set is in the given list, keeping duplicates when several sets share a
        /// group.
        /// </summary>
        private List<Int64> GetApplicationGroupIds(string inputConnectionString, List<Int64> configurationSetIds)
        {
            List<Int64> appGroupIds = new List<Int64>();
            using (var inputConn = new SQLiteConnection(inputConnectionString))
            {
                inputConn.Open();

                // The ids are Int64 values turned into text, so the IN list holds only numbers.
                // For example, [3, 7] gives " WHERE  ConfigurationSetId IN (3, 7)". An empty list
                // gives "IN ()", which SQLite evaluates as matching no rows.
                string configurationSetIdList = string.Join(", ", configurationSetIds.ConvertAll(id => id.ToString()));
                string inFilter = string.Format(" WHERE  ConfigurationSetId IN ({0})", configurationSetIdList);

                // Find the application group IDs used by the configuration sets.
                using (var configurationSetReader = new SQLiteCommand("SELECT ApplicationGroupId FROM ConfigurationSetApplicationGroup" + inFilter, inputConn).ExecuteReader())
                {
                    while (configurationSetReader.Read())
                    {
                        // The variable holds an application group id despite its name.
                        Int64 configurationSetId = configurationSetReader.GetInt64(configurationSetReader.GetOrdinal("ApplicationGroupId"));
                        appGroupIds.Add(configurationSetId);
                    }
                }
            }

            return appGroupIds;
        }

        /// <summary>
        /// Returns every ConfigurationSetId linked to the session in SessionConfigurationSet; the
        /// list is empty if there are none.
        /// </summary>
        private List<Int64> GetConfigurationSetIds(string inputConnectionString, long sessionId)
        {
            List<Int64> configurationSetIds = new List<Int64>();
            using (var inputConn = new SQLiteConnection(inputConnectionString))
            {
                inputConn.Open();

                var sessionConfCmd = new SQLiteCommand(@"
                            SELECT
                                  ConfigurationSetId 
                            FROM 
                                  SessionConfigurationSet			
                            WHERE 
                                  SessionId = @sessionId
                            ", inputConn);

                SQLiteParameter sessionIdParam = sessionConfCmd.CreateParameter();
                sessionIdParam.ParameterName = "sessionId";
                sessionIdParam.Direction = ParameterDirection.Input;
                sessionIdParam.DbType = DbType.Int64;
                sessionIdParam.Value = sessionId;
                sessionConfCmd.Parameters.Add(sessionIdParam);

                // Find the configuration set IDs - basically this is the way to identify a database schema.
                using (var configurationSetReader = sessionConfCmd.ExecuteReader())
                {
                    while (configurationSetReader.Read())
                    {
                        Int64 configurationSetId = configurationSetReader.GetInt64(configurationSetReader.GetOrdinal("ConfigurationSetId"));
                        configurationSetIds.Add(configurationSetId);
                    }
                }
            }

            return configurationSetIds;
        }

        /// <summary>
        /// Returns the GUID of every session in the input file, with no filter, as lowercase
        /// hyphenated strings.
        /// </summary>
        private List<string> GetSessionKeys(string inputConnectionString)
        {
            List<string> sessionKeys = new List<string>();

            using (var inputConn = new SQLiteConnection(inputConnectionString))
            {
                inputConn.Open();
            
                using (var sessionKeyReader = new SQLiteCommand(@"
                           SELECT 
                                SessionGUID    
                           FROM 
                                Session 
                            ", inputConn).ExecuteReader())
                {
                    while (sessionKeyReader.Read())
                    {
                        // The unboxing cast requires the provider to return the column as a Guid;
                        // any other type throws InvalidCastException.
                        string sessionKey = ((Guid)sessionKeyReader["SessionGUID"]).ToString();
                        sessionKeys.Add(sessionKey);
                    }
                }
            }
            return sessionKeys;
        }

        /// <summary>
        /// Returns the DataStreamGUID of every DataStream row of the session, formatted the same
        /// way as the session keys so they can be compared with .ssnx file names.
        /// </summary>
        private List<string> GetFilestreamGUIDs(string inputConnectionString, long sessionId)
        {
            List<string> filestreamGUIDs = new List<string>();

            using (var inputConn = new SQLiteConnection(inputConnectionString))
            {
                inputConn.Open();

                var filestreamGUIDsCmd = new SQLiteCommand(@"
                           SELECT 
                                DataStreamGUID    
                           FROM 
                                DataStream 
                           WHERE 
                                SessionId = @sessionId
                            ", inputConn);

                SQLiteParameter sessionIdParam = filestreamGUIDsCmd.CreateParameter();
                sessionIdParam.ParameterName = "sessionId";
                sessionIdParam.Direction = ParameterDirection.Input;
                sessionIdParam.DbType = DbType.Int64;
                sessionIdParam.Value = sessionId;
                filestreamGUIDsCmd.Parameters.Add(sessionIdParam);

                // Find the data stream GUIDs of the session.
                using (var filestreamGUIDsReader = filestreamGUIDsCmd.ExecuteReader())
                {
                    while (filestreamGUIDsReader.Read())
                    {
                        string filestreamGUID = ((Guid)filestreamGUIDsReader["DataStreamGUID"]).ToString();
                        filestreamGUIDs.Add(filestreamGUID);
                    }
                }
            }

            return filestreamGUIDs;
        }
    }
}
