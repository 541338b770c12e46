/*
 * Stores, reads, checks for and deletes named binary blobs in a database through an
 * IBinaryDataStoreRepository. Each operation accepts either a connection string, which is parsed
 * into connection information, or that information directly. The worker overloads take a
 * machine-wide named mutex built from the identifier, so calls for the same identifier run one at
 * a time, even across processes. Add lets repository failures reach the caller, while Delete,
 * DeleteWithPrefix, Exists and Get log them and return a default.
 */
using System;
using System.Threading;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.BinaryData;

namespace PRIDETIX.SqlRace.Domain
{
    // Having all public methods take a connection string and return a DTO of the database object means the caller wont get into trouble 
    // providing code that interacts with SQL or an Entity in a non thread safe way.
    internal class BinaryDataStoreManager : IBinaryDataStoreManager
    {
        /// <summary>
        /// Runs Core.CheckInitialized before it constructs the manager.
        /// </summary>
        public static BinaryDataStoreManager CreateBinaryDataStoreManager()
        {
            Core.CheckInitialized();
            return new BinaryDataStoreManager();
        }

        public BinaryDataStore Add(string connectionString, string identifier, string description, string configSetIdentifier, byte[] data, IDataHelper dataHelper)
        {
            ConnectionInformationBase connection = ConnectionStringParser.GetConnectionInformation(connectionString);

            return this.Add(connection, identifier, description, configSetIdentifier, data, dataHelper);
        }

        public BinaryDataStore Add(ConnectionInformationBase connection, string identifier, string description, string configSetIdentifier, byte[] data)
        {
            // Opens a data helper for the connection's database for this call only; the using
            // declaration disposes it after the overload below returns.
            var database = DataAccessFactory.CreateDatabaseDal(connection.ConnectionString);

            using var dataHelper = database.GetDataHelper();
            return this.Add(connection, identifier, description, configSetIdentifier, data, dataHelper);
        }

        public BinaryDataStore Add(ConnectionInformationBase connection, string identifier, string description, string configSetIdentifier, byte[] data, IDataHelper dataHelper)
        {
            // Null data and a null or empty identifier are rejected before the mutex is taken.
            if (null == data)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            // The mutex name is the identifier passed through Truncate(260), so identifiers that
            // map to the same string share one lock. WaitOne with no timeout blocks until the
            // mutex is free.
            using var mutex = new Mutex(false, identifier.Truncate(260));

            BinaryDataStore binaryDataStore = null;

            if (mutex.WaitOne())
            {
                try
                {
                    // The returned object is built from the arguments before it is persisted. If
                    // Persist throws, the exception leaves the method once the mutex is released,
                    // and nothing is returned.
                    binaryDataStore = new BinaryDataStore(identifier, description, configSetIdentifier, data);

                    this.Persist(binaryDataStore, connection, dataHelper);
                }
                finally
                {
                    // Releasing in finally means a failing repository call does not leave the
                    // named mutex held by this thread.
                    mutex.ReleaseMutex();
                }
            }

            return binaryDataStore;
        }

        public void Delete(string connectionString, string identifier)
        {
            ConnectionInformationBase connection = ConnectionStringParser.GetConnectionInformation(connectionString);
            this.Delete(connection, identifier);
        }

        public void Delete(ConnectionInformationBase connection, string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            using var mutex = new Mutex(false, identifier.Truncate(260));

            if (mutex.WaitOne())
            {
                try
                {
                    IBinaryDataStoreRepository repo = this.GetRepository(connection);
                    repo.Delete(identifier);
                }
                catch (Exception exception)
                {
                    // The error is logged and not rethrown, so the caller cannot tell a failed
                    // delete from a successful one.
                    Log.Error(exception, exception.Message);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        public void DeleteWithPrefix(string connectionString, string identifierPrefix)
        {
            DeleteWithPrefix(ConnectionStringParser.GetConnectionInformation(connectionString), identifierPrefix);
        }

        public void DeleteWithPrefix(ConnectionInformationBase connection, string identifierPrefix)
        {
            if (string.IsNullOrEmpty(identifierPrefix))
            {
                throw new ArgumentNullException(nameof(identifierPrefix));
            }

            // The lock is named after the prefix string, so it serializes this call only with
            // calls whose identifier or prefix gives the same mutex name.
            using var mutex = new Mutex(false, identifierPrefix.Truncate(260));

            if (mutex.WaitOne())
            {
                try
                {
                    IBinaryDataStoreRepository repo = this.GetRepository(connection);
                    repo.DeleteWithPrefix(identifierPrefix);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, exception.Message);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        public bool Exists(string connectionString, string identifier)
        {
            ConnectionInformationBase connection = ConnectionStringParser.GetConnectionInformation(connectionString);
            return Exists(connection, identifier);
        }

        public bool Exists(ConnectionInformationBase connection, string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            var exists = false;
            using var mutex = new Mutex(false, identifier.Truncate(260));

            if (mutex.WaitOne())
            {
                try
                {
                    IBinaryDataStoreRepository repo = this.GetRepository(connection);
                    // exists stays false when the repository throws, so an error looks the same as
                    // a missing blob.
                    exists = repo.Exists(identifier);
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

            return exists;
        }

        public BinaryDataStore Get(string connectionString, string identifier)
        {
            ConnectionInformationBase connection = ConnectionStringParser.GetConnectionInformation(connectionString);
            return this.Get(connection, identifier);
        }

        public BinaryDataStore Get(ConnectionInformationBase connection, string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            BinaryDataStore binaryDataStore = null;

            using var mutex = new Mutex(false, identifier.Truncate(260));

            if (mutex.WaitOne())
            {
                try
                {
                    IBinaryDataStoreRepository repo = this.GetRepository(connection);
                    // Returns whatever FindByIdentifier gives, or null when it throws, because the
                    // exception is logged and not rethrown.
                    binaryDataStore = repo.FindByIdentifier(identifier);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, exception.Message);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }

            return binaryDataStore;
        }

        /// <summary>
        /// Resolves a repository on every call: the connection manager for the connection supplies
        /// a connection context, and that context selects the repository instance.
        /// </summary>
        private IBinaryDataStoreRepository GetRepository(ConnectionInformationBase connection)
        {
            var sourceConnectionManager = ServiceLocator.GetConnectionManager(connection);
            return ServiceLocator.GetInstance<IBinaryDataStoreRepository>(sourceConnectionManager.GetConnectionContext(connection));
        }

        private void Persist(BinaryDataStore binaryDataStore, ConnectionInformationBase connection, IDataHelper dataHelper)
        {
            IBinaryDataStoreRepository repo = this.GetRepository(connection);
            // Only Add calls Persist, which hands the caller's data helper through to the
            // repository.
            repo.Add(binaryDataStore, dataHelper);
        }
    }
}
