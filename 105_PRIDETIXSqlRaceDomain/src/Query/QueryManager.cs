/*
 * Runs session-summary searches against the one database named by a connection string.
 * Construction parses that string once and, for a SQLite engine, requires the data file to exist.
 * Callers then set Filter, SearchOptions and sort criteria. Each query method turns the filter
 * into a composite, resolves a fresh session repository through the service locator, and passes it
 * the filter along with the shared sort list and options. Existence checks and removal use the
 * same repository-per-call pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Query
{
    public class QueryManager : IDisposable
    {
        /// <summary>
        /// The finalizer path only sets the disposed flag; only an explicit Dispose resets the sort
        /// list.
        /// </summary>
        ~QueryManager() => this.Dispose(false);
        
        private readonly ConnectionInformationBase connectionInformation;
        /// <summary>
        /// Criteria build up in call order and duplicates are not removed. Every query method
        /// passes this same list, and Dispose swaps it for an empty one.
        /// </summary>
        private List<SortCriterion> sortCriteria = new List<SortCriterion>();
        private bool disposed;
        private readonly DbEngine dbEngine;
        private readonly string dataSource;

        /// <summary>
        /// Private, so instances come from CreateQueryManager. Throws FileNotFoundException before
        /// returning when the engine is SQLite and no file exists at the data source path.
        /// </summary>
        private QueryManager(string connectionString)
        {
            var connectionManager = ServiceLocator.GetInstance<IConnectionManager>();

            this.connectionInformation = ConnectionStringParser.GetConnectionInformation(connectionString);
            
            this.dbEngine = connectionManager.GetDbEngine(connectionString);
            this.dataSource = connectionManager.GetDataSource(connectionString);

            this.CheckDataSourceExists();
        }

        public IFilter Filter { get; set; }

        public SearchOptions SearchOptions { get; set; }

        public static QueryManager CreateQueryManager(string connectionString) => new(connectionString);

        public void AddSortCriterion(SortCriterion sortCriterion) => this.sortCriteria.Add(sortCriterion);

        public IEnumerable<SessionSummary> ExecuteQuery()
        {
            // Ensure that the filter is a composite filter so that we can use consistent logic in the parameter
            // building for the query. In particular, ensure that the default combination type is AND for the query.
            var filter = this.BoxFilter();

            // Each query disposes its repository once the repository call returns.
            using var repository = ServiceLocator.GetInstance<ISessionManagerRepository>(this.connectionInformation);

            // The two nulls ask for no paging. The overloads below pass a start index and count,
            // or a page number and size, in these same two slots.
            return repository.Find(filter, this.sortCriteria, this.SearchOptions, null, null);
        }


        internal IEnumerable<SessionSummary> ExecuteVirtualizationQuery(int startIndex, int itemCount)
        {
            var filter = this.BoxFilter();

            using var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(this.connectionInformation);

            return sessionManagerRepository.Find(filter, this.sortCriteria, this.SearchOptions, startIndex, itemCount);
        }

        /// <summary>
        /// Only the boxed filter reaches the count; the sort criteria and SearchOptions are not
        /// passed.
        /// </summary>
        internal int GetVirtualizationQueryResultsCount()
        {
            using var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(this.connectionInformation);
            var filter = this.BoxFilter();
            return sessionManagerRepository.GetQueryResultsCount(filter);
        }

        public IEnumerable<SessionSummary> ExecuteQuery(int pageNumber, int pageSize)
        {
            var filter = this.BoxFilter();

            using var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(this.connectionInformation);

            return sessionManagerRepository.Find(filter, this.sortCriteria, this.SearchOptions, pageNumber, pageSize);
        }

        /// <summary>
        /// A composite Filter is returned as the same instance, not a copy. A null Filter yields an
        /// empty AND composite, and any other filter is wrapped as the only child of a new AND
        /// composite.
        /// </summary>
        private CompositeFilter BoxFilter()
        {
            // Ensure that the filter is a composite filter so that we can use consistent logic in the parameter
            // building for the query.
            if (this.Filter == null)
            {
                return new CompositeFilter(CombineType.AND);
            }
            else if (this.Filter is CompositeFilter filter)
            {
                return filter;
            }
            else
            {
                var cf = new CompositeFilter(CombineType.AND);
                cf.Add(this.Filter);
                return cf;
            }
        }

        public bool SessionExists(SessionKey sessionKey)
        {
            using var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(this.connectionInformation);
            return sessionManagerRepository.SessionExists(sessionKey);
        }

        public void RemoveSession(SessionKey sessionKey)
        {
            using var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(this.connectionInformation);
            sessionManagerRepository.Remove(sessionKey);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes every call after the first do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.disposed) return;

            if (disposing)
            {
                this.sortCriteria = new List<SortCriterion>();
            }

            this.disposed = true;
        }


        private void CheckDataSourceExists()
        {
            // Only SQLite is checked, because its data source is a file path; no existence check
            // runs for other engines.
            if (this.dbEngine == DbEngine.SqLite && !File.Exists(this.dataSource))
            {
                throw new FileNotFoundException("SQLite Data file not found at " + this.dataSource, this.dataSource);
            }
        }
    }
}
