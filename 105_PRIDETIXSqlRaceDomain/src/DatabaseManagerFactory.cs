/*
 * Maps a database engine value to a new manager object: SQL Server and SQLite each get their own
 * manager type, and any other value throws ArgumentException. Each call returns a new instance,
 * and nothing is cached.
 */
using System;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Database;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain
{
    public class DatabaseManagerFactory
    {
        public static IDatabaseManager CreateDatabaseManager(DbEngine dbEngine)
        {
            if (dbEngine == DbEngine.SQLServer)
            {
                return new SqlServerDatabaseManager();
            }
            else if (dbEngine == DbEngine.SqLite)
            {
                return new SqliteDatabaseManager();
            }
            throw new ArgumentException("DbEngine not supported");
        }
    }
}
