/*
 * Adapts a SessionManager to the ISessionDataService interface, mostly by forwarding each call
 * unchanged or by converting summary lists into ISessionSummary sequences. The one method with
 * real logic of its own loads a session and writes three CSV files beside the given path: events
 * matched to their definitions, laps, and sampled parameter data. The data file is built by
 * reading each parameter's samples into a dictionary keyed by timestamp. It then writes one row
 * for each distinct timestamp found across all parameters. The only state is the wrapped manager,
 * supplied at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Wraps session manager instance to present appropriate data for testability.
    /// </summary>
    public class SessionManagerTestabilityAdapter : ISessionDataService
    {
        /// <summary>
        /// Every member delegates to this manager; the adapter keeps no other state.
        /// </summary>
        private readonly SessionManager sessionManager;

        /// <summary>
        /// Creates instance of SessionManagerTestabilityAdapter
        /// </summary>
        /// <param name="sessionManager">The session manager.</param>
        public SessionManagerTestabilityAdapter(SessionManager sessionManager)
        {
            this.sessionManager = sessionManager;
        }
        /// <summary>
        /// Finds sessions by specific state.
        /// </summary>
        /// <param name="sessionState">State of the session.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>
        /// A list of <see cref="ISessionSummary"/> representing the corresponding sessions.
        /// </returns>
        public IEnumerable<ISessionSummary> FindBySessionState(SessionState sessionState, string connectionString)
        {
            // Cast plus ToList copies the manager's result into a new list typed as
            // ISessionSummary, so the caller gets a separate snapshot.
            return sessionManager.FindBySessionState(sessionState, connectionString).Cast<ISessionSummary>().ToList();
        }

        /// <summary>
        /// Unlike the string overload below, this returns the manager's list as it comes, with no
        /// cast or copy.
        /// </summary>
        public IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems,
            ConnectionInformationBase connectionInformation)
        {
            return sessionManager.FindBySessionItems(sessionItems, connectionInformation);
        }

        /// <summary>
        /// Finds sessions matching the session items specified.
        /// </summary>
        /// <param name="sessionItems">The session items to find a session by.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>
        /// A list of <see cref="ISessionSummary"/> representing the corresponding sessions.
        /// </returns>
        public IEnumerable<ISessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, string connectionString)
        {
            return sessionManager.FindBySessionItems(sessionItems, connectionString).Cast<ISessionSummary>().ToList();
        }

        /// <summary>
        /// Imports the session.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public SessionKey ImportSession(string connectionString, string filePath)
        {
            return sessionManager.ImportSession(connectionString, filePath);
        }

        /// <summary>
        /// Imports the session.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="key">The session key.</param>
        public void ImportSession(string connectionString, string filePath, SessionKey key)
        {
            sessionManager.ImportSession(connectionString, filePath, key);
        }

        public IEnumerable<ISessionSummary> FindDeletedSessions(string connectionString)
        {
            return sessionManager.FindDeletedSessions(connectionString).Cast<ISessionSummary>().ToList();
        }

        public void ExportSession(string connectionString, SessionKey sessionKey, string filePath)
        {
            sessionManager.ExportSession(connectionString, sessionKey, filePath);
        }

        /// <summary>
        /// Exports the session to csv.
        /// </summary>
        /// <remarks>Used by CreateData tool</remarks>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="sessionKey">The session key.</param>
        /// <param name="filePath">The file path.</param>
        public void ExportSessionIntoCsv(string connectionString, SessionKey sessionKey, string filePath)
        {
            // Wrapping the string lets the load use the ConnectionInformationBase overload of
            // Load.
            var connectionInformation = new DatabaseConnectionInformation(connectionString);

            // The loaded client session stays open while all three files are written and is closed
            // at the very end.
            var clientSession = sessionManager.Load(sessionKey, connectionInformation);
            var session = clientSession.Session;

            var startTime = session.StartTime;
            var endTime = session.EndTime;

            var allEvents = session.Events.GetEventData(startTime, endTime).ToList();
            var events = session.EventDefinitions;
            // This is an inner join on Key, so events with no matching definition are dropped, and
            // each matching event yields one timestamp/description pair.
            var consideredEvents = allEvents.Join(events, e => e.Key, e => e.Key, (e, s) => new { e.TimeStamp, s.Description });

            // The three output names are derived from the given path, and that path itself is
            // never written: for example "C:\out\run1.csv" gives "C:\out\run1Events.csv",
            // "run1Laps.csv" and "run1Data.csv".
            var eventsFileName = Path.GetFileNameWithoutExtension(filePath);
            var folderPath = Path.GetDirectoryName(filePath);
            var exportFilePath = Path.Combine(folderPath, eventsFileName + "Events" + ".csv");

            using (var fileWriter = new StreamWriter(exportFilePath))
            {
                fileWriter.WriteLine("Time Stamp, Event Description");
                foreach (var evt in consideredEvents)
                {
                    fileWriter.WriteLine("{0}, {1}", evt.TimeStamp, evt.Description);
                }
            }

            // Export the categorised laps
            var lapCollection = session.LapCollection;
            var lapFilePath = Path.Combine(folderPath, eventsFileName + "Laps" + ".csv");

            using (var fileWriter = new StreamWriter(lapFilePath))
            {
                fileWriter.WriteLine("Lap Number, Lap Name, Start Time, End Time");
                foreach (var lap in lapCollection)
                {
                    fileWriter.WriteLine("{0}, {1}, {2}, {3}", lap.Number, lap.Name, lap.StartTime, lap.EndTime);
                }
            }

            // 20000 arbitrary maximums
            var values = new double[20000];
            // These three buffers are shared by all parameters and reused on each pass, so each
            // pass only reads the first count entries.
            var timestamp = new long[20000];
            var datastatus = new DataStatusType[20000];

            var header = "TimeStamp";
            // Only the first 100 parameters that are of type Parameter become columns; any others
            // are left out of the data file.
            const int MaxParams = 100;
            // Holds one dictionary per exported parameter, in the same order as the header
            // columns, so a column's index matches its dictionary's index.
            var dataDictionary = new List<Dictionary<long, double>>();
            // for every param and every timestamp, collect data
            var allLongItems = new List<long[]>();

            // One try covers the whole loop, so an exception on any parameter stops collection for
            // the rest. The error is logged, and the data file is still written from the
            // dictionaries gathered so far.
            try
            {
                foreach (var parameter in session.Parameters.OfType<Parameter>().Take(MaxParams))
                {
                    header += "," + parameter.Name;
                    using (ParameterDataAccessBase parameterDataAccess = session.CreateParameterDataAccess(parameter.Identifier))
                    {
                        var count = parameterDataAccess.GetSamplesCount(startTime, endTime);
                        if (count <= 0)
                        {
                            // An empty dictionary keeps later columns aligned; this parameter's
                            // cells come out blank on every row.
                            dataDictionary.Add(new Dictionary<long, double>());
                            continue;
                        }

                        // The buffers only grow, never shrink. For example, a count of 25000
                        // replaces all three arrays with length-25000 arrays, which later
                        // parameters then reuse.
                        if (count > values.Length)
                        {
                            values = new double[count];
                            timestamp = new long[count];
                            datastatus = new DataStatusType[count];
                        }

                        // The reader is positioned at the session start before the range read.
                        parameterDataAccess.GoTo(startTime);
                        var samples = parameterDataAccess.GetSamplesBetween(startTime, endTime, (int)count);

                        // Math.Min caps each copy at the buffer length, so a returned array longer
                        // than the buffer cannot overrun it.
                        Array.Copy(
                            samples.Data,
                            values,
                            Math.Min(samples.Data.Length, values.Length));

                        Array.Copy(
                            samples.DataStatus,
                            datastatus,
                            Math.Min(samples.DataStatus.Length, datastatus.Length));

                        Array.Copy(
                            samples.Timestamp,
                            timestamp,
                            Math.Min(samples.Timestamp.Length, timestamp.Length));

                        // The count actually returned replaces the requested count, so stale
                        // entries left in the buffers from an earlier parameter are ignored.
                        count = samples.SampleCount;

                        // Pairs each timestamp with its value. ToDictionary throws on a repeated
                        // timestamp, and the outer catch then ends collection.
                        var dictionary = timestamp.Take((int)count).SqlRaceZip(values.Take((int)count), (u, v) => new KeyValuePair<long, double>(u, v))
                            .ToDictionary(e => e.Key, e => e.Value);

                        dataDictionary.Add(dictionary);

                        // The timestamps are also kept on their own so that the row set can be
                        // built as the union over all parameters.
                        allLongItems.Add(timestamp.Take((int)count).ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
            }

            var lapDataFilePath = Path.Combine(folderPath, eventsFileName + "Data" + ".csv");

            using (var fileWriter = new StreamWriter(lapDataFilePath))
            {
                fileWriter.WriteLine(header);
                // Flattens every parameter's timestamps, then sorts them ascending and removes
                // duplicates, giving one output row per distinct time.
                var allDistinct = allLongItems.SelectMany(o => o).ToList().Select(x => x).OrderBy(x => x).Distinct();
                foreach (var ts in allDistinct)
                {
                    // Dividing by 100 turns the value into TimeSpan ticks of 100 ns, which implies
                    // the timestamps count nanoseconds. For example, 3,723,004,000,000 becomes
                    // 37,230,040,000 ticks, which is 1 h 2 min 3.004 s.
                    var time = TimeSpan.FromTicks(ts / 100);

                    // Continuing that example, the row label is "D0 1:2:3.004". Hours, minutes and
                    // seconds are not zero-padded, milliseconds are padded to three digits, and
                    // anything finer than a millisecond is dropped.
                    var formatted = string.Format("D{0} {1}:{2}:{3}.{4:D3}", time.Days, time.Hours, time.Minutes, time.Seconds, time.Milliseconds);

                    // Adds one cell per parameter in header order. A parameter with no sample at
                    // this exact timestamp gets an empty cell, so the columns stay aligned.
                    foreach (var dic in dataDictionary)
                    {
                        if (dic.TryGetValue(ts, out var output))
                            formatted += "," + output;
                        else
                            formatted += "," + string.Empty;
                    }
                    fileWriter.WriteLine(formatted);
                }
            }
            // The session is closed only after the data file's writer has been disposed.
            clientSession.Close();
        }

        /// <summary>
        /// Deletes a session
        /// </summary>
        /// <param name="key">The session key</param>
        /// <param name="connectionString">The connection string.</param>
        public void Delete(SessionKey key, string connectionString)
        {
            sessionManager.Delete(key, connectionString);
        }

        /// <summary>
        /// Removes a session
        /// </summary>
        /// <param name="key">The session key</param>
        /// <param name="connectionString">The connection string.</param>
        public void Remove(SessionKey key, string connectionString)
        {
            sessionManager.Remove(key, connectionString);
        }

        /// <summary>
        /// Undeletes the specified session.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="connectionString">The connection string.</param>
        public void Undelete(SessionKey key, string connectionString)
        {
            sessionManager.Undelete(key, connectionString);
        }

        /// <summary>
        /// Loads a session
        /// </summary>
        /// <param name="key">The session key</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>Loaded <see cref="Session"/></returns>
        public Session Load(SessionKey key, string connectionString)
        {
            // Only the Session is returned; the IClientSession wrapper from Load is not kept.
            return sessionManager.Load(key, connectionString).Session;
        }

        public Session Load(SessionKey key, ConnectionInformationBase connectionInformation)
        {
            return sessionManager.Load(key, connectionInformation).Session;
        }

        /// <summary>
        /// A null or empty string is reported as not local before any engine lookup runs.
        /// </summary>
        public bool IsDatabaseLocal(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return false;
            }

            // A SQLite engine counts as local without asking the manager; any other engine is
            // decided by the manager.
            return DatabaseConnectionManager.GetDbEngine(connectionString) == DbEngine.SqLite || sessionManager.IsDatabaseLocal(connectionString);
        }

        #region GrpcClient

        /// <summary>
        /// Produces the export in memory rather than as a file; the manager overload takes the key
        /// before the connection string.
        /// </summary>
        public FragmentedMemoryStream ExportSession(string connectionString, SessionKey sessionKey)
        {
            return sessionManager.ExportSession(sessionKey, connectionString);
        }

        public SessionKey ImportSession(string connectionString, SessionKey key, FragmentedMemoryStream memoryStream)
        {
            // The manager overload takes the stream before the key, and its returned key is passed
            // back to the caller.
            return sessionManager.ImportSession(connectionString, memoryStream, key);
        }
        #endregion
    }
}
