using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.Sort;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    /// <summary>
    /// Finds the sessions of a server database. Filters are matched against the session summaries read
    /// from the file, and sorting follows the sort criteria in order.
    /// </summary>
    internal class SqlServerSessionQueryDal : DataAccessBase, ISessionQueryDal
    {
        /// <summary>
        /// The CLR type of a value picks the table that holds values of that type. These keys are
        /// also the only value types FindBy can filter on.
        /// </summary>
        private static readonly Dictionary<Type, string> ValueTables = new Dictionary<Type, string>
        {
            { typeof(string), "SessionAttributeNVarcharValue" },
            { typeof(double), "SessionAttributeFloatValue" },
            { typeof(DateTime), "SessionAttributeDatetime2Value" },
            { typeof(bool), "SessionAttributeBitValue" },
            { typeof(long), "SessionAttributeBigintValue" }
        };

        private readonly SqlServerSessionDal sessionDal;

        public SqlServerSessionQueryDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            // The session DAL supplies SelectSessions, which every query here extends, and reads
            // its rows.
            sessionDal = new SqlServerSessionDal(connectionContext);
        }

        /// <summary>
        /// Summaries are read without their laps, constants and items, which are fetched when used.
        /// </summary>
        public bool IncludesSessionSummaryChildItems => false;

        /// <summary>
        /// Pages are numbered from 1; with no page size every match is returned.
        /// </summary>
        public IEnumerable<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, int? pageNumber, int? pageSize)
        {
            var matches = Sort(FindMatching(compositeFilter), sortCriteria);
            // Pages count from 1, and a page number of 0, a negative one or null gives the first
            // page. Example: page 3 with size 20 skips 40 matches and returns the next 20.
            return pageSize.HasValue
                ? matches.Skip(Math.Max(0, (pageNumber ?? 1) - 1) * pageSize.Value).Take(pageSize.Value).ToList()
                : matches.ToList();
        }

        /// <summary>
        /// startIndex is zero-based. Skip treats a negative start as 0, and Take returns nothing
        /// for a count of 0 or less.
        /// </summary>
        public IEnumerable<SessionSummary> Find(CompositeFilter compositeFilter, List<SortCriterion> sortCriteria, int startIndex, int itemCount)
        {
            return Sort(FindMatching(compositeFilter), sortCriteria).Skip(startIndex).Take(itemCount).ToList();
        }

        public int GetQueryResultsCount(CompositeFilter compositeFilter)
        {
            return FindMatching(compositeFilter).Count();
        }

        public IEnumerable<SessionDataItemDefinition> GetSessionDataItemDefinitions()
        {
            var definitions = new List<SessionDataItemDefinition>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // A name stored in more than one value table yields one definition per table, each
                // with that table's item type. DISTINCT only removes repeats within one table.
                foreach (var table in ValueTables)
                {
                    // Only rows with AdditionalSelectorId -1 are read, the same rows that FindBy
                    // and GetItemNamesAndValues match on.
                    using (var reader = helper.ExecuteDataReader($@"SELECT DISTINCT a.[AttributeName] FROM [{table.Value}] v
                        INNER JOIN [Attribute] a ON a.[AttributeId] = v.[AttributeId] WHERE v.[AdditionalSelectorId] = -1", CommandType.Text))
                    {
                        while (reader.Read())
                        {
                            definitions.Add(new SessionDataItemDefinition(reader.GetString(0), ItemTypeOf(table.Key)));
                        }
                    }
                }
            }

            return definitions;
        }

        public IList<string> GetSessionDataItemNames()
        {
            var names = new List<string>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // Every attribute name is returned, sorted by name, not only names that have
                // session values.
                using (var reader = helper.ExecuteDataReader("SELECT [AttributeName] FROM [Attribute] ORDER BY [AttributeName]", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// The newest sessions first; a null argument does not narrow the result.
        /// </summary>
        public IList<SessionSummary> Find(int? maxCount, IList<SessionState> sessionStates, bool? sessionsWithNoChannelData)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // A NULL Deleted flag counts as not deleted, as in every query here.
                var where = new List<string> { "COALESCE([Deleted], 0) = 0" };
                if (sessionStates != null)
                {
                    var names = new List<string>();
                    foreach (var state in sessionStates)
                    {
                        // One parameter per state, numbered by position: @pState0, @pState1 and so
                        // on.
                        names.Add("@pState" + names.Count);
                        helper.AddParameter(names[names.Count - 1].Substring(1), ParameterDirection.Input, DbType.Int16, (short)state);
                    }

                    where.Add(names.Count == 0 ? "0" : "COALESCE([State], 0) IN (" + string.Join(", ", names) + ")");
                }

                if (sessionsWithNoChannelData.HasValue)
                {
                    where.Add((sessionsWithNoChannelData.Value ? "NOT " : string.Empty) + "EXISTS (SELECT 1 FROM [DataStream] d WHERE d.[SessionId] = [Session].[SessionId])");
                }

                if (maxCount.HasValue)
                {
                    helper.AddParameter("pMaxCount", ParameterDirection.Input, DbType.Int32, maxCount.Value);
                }

                // The leading "SELECT " of the shared query is replaced with "SELECT TOP
                // (@pMaxCount) ". That query must therefore start with exactly that text and carry
                // no WHERE or ORDER BY of its own. Since rows are ordered by SessionStartDateTime
                // descending, TOP keeps the latest sessions.
                using (var reader = helper.ExecuteDataReader((maxCount.HasValue ? "SELECT TOP (@pMaxCount) " + SqlServerSessionDal.SelectSessions.Substring("SELECT ".Length) : SqlServerSessionDal.SelectSessions)
                                                             + " WHERE " + string.Join(" AND ", where) + " ORDER BY [SessionStartDateTime] DESC", CommandType.Text))
                {
                    return sessionDal.ReadSessionSummaries(reader);
                }
            }
        }

        /// <summary>
        /// Sessions holding every given item with an equal value.
        /// </summary>
        public IList<SessionSummary> FindBy(IList<SessionDataItem> sessionItems)
        {
            // Each item adds its own condition joined by AND, so two items with one name would
            // have to match two values at once. Such input is rejected before any query runs.
            if (sessionItems.GroupBy(i => i.Name).Any(g => g.Count() > 1))
            {
                throw new ArgumentException("Session items must have unique names.");
            }

            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                var where = new List<string> { "COALESCE([Deleted], 0) = 0" };
                for (int i = 0; i < sessionItems.Count; i++)
                {
                    var item = sessionItems[i];
                    // An item whose value type has no value table adds no condition and does not
                    // narrow the result.
                    if (!ValueTables.TryGetValue(item.Value.GetType(), out var table))
                    {
                        continue;
                    }

                    // Parameter names take the item's position, so they stay unique when earlier
                    // items are skipped. Example: items 0 and 2 give @pName0 and @pName2.
                    helper.AddParameter("pName" + i, ParameterDirection.Input, DbType.String, item.Name);
                    helper.AddParameter("pValue" + i, ParameterDirection.Input, DbTypeOf(item.Value), item.Value);
                    where.Add($@"[SessionId] IN (SELECT v.[SessionId] FROM [{table}] v INNER JOIN [Attribute] a ON a.[AttributeId] = v.[AttributeId]
                        WHERE v.[AdditionalSelectorId] = -1 AND a.[AttributeName] = @pName{i} AND v.[AttributeValue] = @pValue{i})");
                }

                using (var reader = helper.ExecuteDataReader(SqlServerSessionDal.SelectSessions + " WHERE " + string.Join(" AND ", where), CommandType.Text))
                {
                    return sessionDal.ReadSessionSummaries(reader);
                }
            }
        }

        public IList<SessionSummary> FindBy(SessionState sessionState)
        {
            return Find(null, new List<SessionState> { sessionState }, null);
        }

        public IList<SessionSummary> FindAll()
        {
            return Select("WHERE COALESCE([Deleted], 0) = 0");
        }

        /// <summary>
        /// Indexed file sessions stored directly in the directory.
        /// </summary>
        public IList<SessionSummary> FindAllSessionsInDirectory(string directoryPath)
        {
            // Trailing separators are trimmed on both sides, and names compare case-insensitively.
            // Example: "C:\data\" matches "C:\data\a.ssn" but not "C:\data\sub\b.ssn".
            var directory = directoryPath.TrimEnd('\\', '/');
            return Select("WHERE COALESCE([Deleted], 0) = 0 AND [FileSessionPath] IS NOT NULL")
                   .Where(s => string.Equals(System.IO.Path.GetDirectoryName(s.FileSessionPath)?.TrimEnd('\\', '/'), directory, StringComparison.OrdinalIgnoreCase))
                   .ToList();
        }

        public IList<SessionSummary> FindDeleted()
        {
            // COALESCE reads a NULL flag as 0, so only rows explicitly flagged 1 are returned.
            return Select("WHERE COALESCE([Deleted], 0) = 1");
        }

        /// <summary>
        /// Each text item name with its distinct values over the sessions.
        /// </summary>
        public Dictionary<string, List<string>> GetItemNamesAndValues()
        {
            var namesAndValues = new Dictionary<string, List<string>>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // DISTINCT over name and value keeps each value once per name, and empty strings
                // are left out. Only the text value table is read.
                using (var reader = helper.ExecuteDataReader(@"SELECT DISTINCT a.[AttributeName], v.[AttributeValue]
                    FROM [SessionAttributeNVarcharValue] v INNER JOIN [Attribute] a ON a.[AttributeId] = v.[AttributeId]
                    WHERE v.[AdditionalSelectorId] = -1 AND v.[AttributeValue] != ''", CommandType.Text))
                {
                    while (reader.Read())
                    {
                        if (!namesAndValues.TryGetValue(reader.GetString(0), out var values))
                        {
                            namesAndValues[reader.GetString(0)] = values = new List<string>();
                        }

                        values.Add(reader.GetString(1));
                    }
                }
            }

            return namesAndValues;
        }

        /// <summary>
        /// Every session not flagged deleted is read, and the filter runs in memory; a null filter
        /// keeps them all. Paging, counting and sorting all start from this full list.
        /// </summary>
        private IEnumerable<SessionSummary> FindMatching(CompositeFilter compositeFilter)
        {
            var sessions = FindAll();
            return compositeFilter == null ? sessions : sessions.Where(compositeFilter.IsMatch);
        }

        private IList<SessionSummary> Select(string where)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                using (var reader = helper.ExecuteDataReader(SqlServerSessionDal.SelectSessions + " " + where, CommandType.Text))
                {
                    return sessionDal.ReadSessionSummaries(reader);
                }
            }
        }

        /// <summary>
        /// Known session fields sort by their value; any other name sorts by the session data item
        /// of that name.
        /// </summary>
        private static IEnumerable<SessionSummary> Sort(IEnumerable<SessionSummary> sessions, List<SortCriterion> sortCriteria)
        {
            // Criteria with an unspecified order are dropped. With none left, the sessions keep
            // the order they were read in.
            var criteria = sortCriteria?.Where(c => c.Order != SortOrder.Unspecified).ToList() ?? new List<SortCriterion>();
            if (criteria.Count == 0)
            {
                return sessions;
            }

            var comparers = criteria.Select(CreateComparer).ToList();
            var sorted = sessions.ToList();
            // List.Sort is not stable, so sessions equal under every criterion may come out in any
            // order.
            sorted.Sort(new ComparerProxy<ISessionSummary>(comparers));
            return sorted;
        }

        private static IComparer<ISessionSummary> CreateComparer(SortCriterion criterion)
        {
            Func<ISessionSummary, IComparable> key;
            switch (criterion.Item)
            {
                case SessionFieldIdentifiers.StartTime: key = s => s.StartTime; break;
                case SessionFieldIdentifiers.EndTime: key = s => s.EndTime; break;
                // Summaries are read without their laps, so a null lap list counts as 0.
                case SessionFieldIdentifiers.LapCount: key = s => s.Laps?.Count ?? 0; break;
                case SessionFieldIdentifiers.FastestLapTime: key = s => s.FastestLapTime; break;
                case SessionFieldIdentifiers.SessionIdentifier: key = s => s.Identifier; break;
                case SessionFieldIdentifiers.SessionType: key = s => s.SessionType; break;
                case SessionFieldIdentifiers.SessionState: key = s => s.State; break;
                case SessionFieldIdentifiers.SessionStartDateTime: key = s => s.TimeOfRecording; break;
                // Keys compare by their string form.
                case SessionFieldIdentifiers.SessionKey: key = s => s.Key.ToString(); break;
                default: return new SessionDataItemsComparer(criterion.Item, criterion.Order);
            }

            var sign = criterion.Order == SortOrder.Descending ? -1 : 1;
            // Comparer<IComparable>.Default puts null before any value, so null keys come first
            // when ascending and last when descending. Flipping the sign turns ascending into
            // descending.
            return new ComparisonComparer<ISessionSummary>((x, y) => sign * Comparer<IComparable>.Default.Compare(key(x), key(y)));
        }

        private static SessionItemType ItemTypeOf(Type type)
        {
            if (type == typeof(string)) return SessionItemType.String;
            if (type == typeof(double)) return SessionItemType.Double;
            if (type == typeof(DateTime)) return SessionItemType.DateTime;
            if (type == typeof(bool)) return SessionItemType.Bool;
            // Any other type maps to Long; only ValueTables keys are passed in.
            return SessionItemType.Long;
        }

        private static DbType DbTypeOf(object value)
        {
            switch (value)
            {
                case string _: return DbType.String;
                case double _: return DbType.Double;
                case DateTime _: return DbType.DateTime;
                case bool _: return DbType.Boolean;
                // Only values whose type is in ValueTables reach here, so the default case covers
                // long.
                default: return DbType.Int64;
            }
        }
    }
}
