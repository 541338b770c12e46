/*
 * Base class for session data access in SQL Server, where each public method opens its own
 * DataHelper, runs one stored procedure and disposes the helper before returning. Subclasses
 * decide how reader rows become Session and SessionSummary objects. This class handles parent and
 * child session associations, lookups by key, attribute searches, identifier updates and deletion.
 * Attribute searches first reject duplicate names, then split the requested items by value type
 * into five table-valued parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal abstract class SessionDalBase : DataAccessBase
    {
        /// <summary>
        /// Builds a Session from the current row of prc_SessionGet; GetByKey calls it only after
        /// Read has returned true.
        /// </summary>
        protected abstract Session CreateSessionFromReader(Guid key, IDataReader reader);
        protected abstract SessionSummary CreateSessionSummaryFromReader(Guid key, IDataReader reader);
        /// <summary>
        /// Receives the reader from prc_SessionsGet or prc_SessionByAttributesGet, together with a
        /// fresh empty list to fill.
        /// </summary>
        protected abstract void PopulateSessionSummaryList(IDataReader reader, ICollection<SessionSummary> sessionSummaries);

        protected SessionDalBase(ConnectionContextBase context)
            : base(context.ConnectionString)
        {
            ConnectionContext = context;
        }

        /// <summary>
        /// Kept for subclasses; the base constructor passes on only the context's connection
        /// string.
        /// </summary>
        protected ConnectionContextBase ConnectionContext { get; private set; }

        public bool AddAssociation(Guid parentSessionKey, Guid childSessionKey)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pParentSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, parentSessionKey);
                dh.AddParameter("pChildSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, childSessionKey);

                // True only when exactly one row is affected; zero rows or several rows give
                // false.
                return dh.ExecuteNonQuery("prc_SessionAssociateAdd") == 1;
            }
        }

        public IList<SessionSummary> FindBy(IList<SessionDataItem> sessionItems)
        {
            // Runs before any table is built, so a duplicate name throws ArgumentException and no
            // query is sent.
            EnsureItemsContainsNoDuplicateNames(sessionItems);

            var sessionSummaries = new List<SessionSummary>();

            DataTable attributesDateTimeList;
            DataTable attributesInt64List;
            DataTable attributesStringList;
            DataTable attributesFloatList;
            DataTable attributesBitList;

            // Five tables, one per value type, are always sent, even when some of them are empty.
            PopulateSessionDetailDataTable<string>(out attributesStringList, sessionItems);
            PopulateSessionDetailDataTable<DateTime>(out attributesDateTimeList, sessionItems);
            PopulateSessionDetailDataTable<long>(out attributesInt64List, sessionItems);
            PopulateSessionDetailDataTable<double>(out attributesFloatList, sessionItems);
            PopulateSessionDetailDataTable<bool>(out attributesBitList, sessionItems);


            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionAttributeBigintList", ParameterDirection.Input, SqlDbType.Structured, attributesInt64List);
                dh.AddParameter("pSessionAttributeDatetimeList", ParameterDirection.Input, SqlDbType.Structured, attributesDateTimeList);
                dh.AddParameter("pSessionAttributeNVarcharList", ParameterDirection.Input, SqlDbType.Structured, attributesStringList);
                dh.AddParameter("pSessionAttributeBitList", ParameterDirection.Input, SqlDbType.Structured, attributesBitList);
                dh.AddParameter("pSessionAttributeFloatList", ParameterDirection.Input, SqlDbType.Structured, attributesFloatList);

                using (var reader = dh.ExecuteDataReader("prc_SessionByAttributesGet"))
                {
                    PopulateSessionSummaryList(reader, sessionSummaries);
                }
            }

            attributesDateTimeList.Dispose();
            attributesInt64List.Dispose();
            attributesFloatList.Dispose();
            attributesBitList.Dispose();
            attributesStringList.Dispose();

            return sessionSummaries;
        }

        public IList<SessionSummary> FindAll()
        {
            var sessionSummaries = new List<SessionSummary>();

            using (var dh = new DataHelper(ConnectionString))
            {
                using (var reader = dh.ExecuteDataReader("prc_SessionsGet"))
                {
                    PopulateSessionSummaryList(reader, sessionSummaries);
                }
            }

            return sessionSummaries;
        }

        public bool RemoveAssociation(Guid parentSessionKey, Guid childSessionKey)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pParentSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, parentSessionKey);
                dh.AddParameter("pChildSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, childSessionKey);

                return dh.ExecuteNonQuery("prc_SessionAssociateDelete") == 1;
            }
        }

        /// <summary>
        /// True when at least one row is affected, so a parent with several associations reports
        /// true once they are removed.
        /// </summary>
        public bool RemoveAllAssociations(Guid parentSessionKey)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pParentSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, parentSessionKey);

                return dh.ExecuteNonQuery("prc_SessionAssociateRemoveAllBySession") >= 1;
            }
        }

        private static void EnsureItemsContainsNoDuplicateNames(IEnumerable<SessionDataItem> sessionItems)
        {
            // Groups items by name and keeps groups of two or more. For example, names A, B, A
            // give one group holding the two A items, and the check throws.
            var duplicates = sessionItems
                    .GroupBy(item => item.Name) // group by name
                    .Where(g => g.Count() > 1) // select groups with more than one item, i.e duplicates
                    .Select(g => g.ToList())
                    .ToList();

            if (duplicates.ToList().Count > 0)
            {
                throw new ArgumentException("Having duplicate names in items to match is not allowed");
            }
        }

        private static void PopulateSessionDetailDataTable<T>(out DataTable attributeDataTable, IEnumerable<SessionDataItem> sessionItems)
        {
            // The value column is typed T but keeps the name AttributeStringValue for every type,
            // so each table's shape is a name plus a value of T.
            attributeDataTable = new DataTable {Columns = {{"AttributeName", typeof (string)}, {"AttributeStringValue", typeof (T)}}};
            foreach (var item in sessionItems)
            {
                // A value matches is T when its type is T or derives from it. A null never
                // matches, and the long table does not take an int, because a boxed int is not a
                // long; such items reach none of the tables.
                if (item.Value is T)
                {
                    attributeDataTable.Rows.Add(item.Name, item.Value);
                }
            }
        }

        public Session GetSessionByKey(Guid key)
        {
            // Returns null when no session has this key, because GetByKey yields default(T) for an
            // empty result.
            return GetByKey(key, CreateSessionFromReader);
        }

        protected SessionSummary GetSessionSummaryByKey(Guid key)
        {
            return GetByKey(key, CreateSessionSummaryFromReader);
        }

        /// <summary>
        /// Shared lookup by key: runs prc_SessionGet and returns default(T) when it yields no row.
        /// Otherwise only the first row is passed to builder, and any later rows are ignored.
        /// </summary>
        private T GetByKey<T>(Guid key, Func<Guid, IDataReader, T> builder)
        {
            T result;
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("@pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, key);

                using (var reader = dh.ExecuteDataReader("prc_SessionGet"))
                {
                    if (!reader.Read())
                    {
                        return default(T);
                    }

                    result = builder(key, reader);
                }
            }
            return result;
        }

        public IList<Guid> GetSessionAssociates(Guid parentSessionKey)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pParentSessionKey", ParameterDirection.Input, SqlDbType.UniqueIdentifier, parentSessionKey);

                var associates = new List<Guid>();
                using (var reader = dh.ExecuteDataReader("prc_SessionAssociatesBySessionGet"))
                {
                    // The ordinal is looked up once, before the rows are read, and reused for
                    // every row.
                    var ordinal = reader.GetOrdinal("ChildSessionKey");

                    while (reader.Read())
                    {
                        associates.Add((Guid) reader[ordinal]);
                    }
                }
                return associates;
            }
        }

        /// <summary>
        /// Runs one prc_SessionAssociatesBySessionGet query per key and flattens the results into
        /// parent–child pairs. For example, P1 with children C1 and C2 plus P2 with none give two
        /// pairs, both with P1 as parent.
        /// </summary>
        public virtual IList<ParentChildAssociate> GetSessionAssociates(IList<Guid> sessionKeys)
        {
            return (from sessionKey in sessionKeys
                    select new
                               {
                                   sessionKey,
                                   sessionAssociates = GetSessionAssociates(sessionKey)
                               }
                        into a
                        from sessionAssociate in a.sessionAssociates
                        select new ParentChildAssociate(a.sessionKey, sessionAssociate)).ToList();
        }

        /// <summary>
        /// Sets the identifier of the session with this integer id; the affected row count is not
        /// checked.
        /// </summary>
        public void UpdateIdentifier(int sessionId, string identifier)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                dh.AddParameter("pSessionIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, identifier);
                dh.ExecuteNonQuery("prc_SessionUpdateIdentifier");
            }
        }

        /// <summary>
        /// Deletes by GUID with a command timeout of 0. RemoveById runs the same prc_SessionDelete
        /// but passes the integer id as pSessionId instead.
        /// </summary>
        public void Remove(Guid sessionKey)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.CommandTimeout = 0;
                dh.AddParameter("pSessionGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, sessionKey);
                dh.ExecuteNonQuery("prc_SessionDelete");
            }
        }

        internal void RemoveById(int sessionId)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.CommandTimeout = 0;
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                dh.ExecuteNonQuery("prc_SessionDelete");
            }
        }
    }
}
