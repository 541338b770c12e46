using System;
using System.Linq;
using System.Reflection;
using PRIDETIX.SqlRace.Domain.Repositories.Database.SQLiteMigrations;
using SimpleMigrations;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Connection context of a transient (in-memory) session store: no database engine, no
    /// data source. The connection string only names the store.
    /// </summary>
    internal class TransientConnectionContext : ConnectionContextBase
    {
        private readonly string connectionString;

        public TransientConnectionContext(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public override string DataSource
        {
            get { return string.Empty; }
        }

        public override DbEngine DbEngine
        {
            get { return DbEngine.None; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
        }

        public override string DatabaseVersion
        {
            // Nothing is stored to read a version from: the store holds what this software
            // writes, at the newest schema version it knows.
            get
            {
                return SQLiteMigrationTools.LongToStringVersionConvert(typeof(TransientConnectionContext).Assembly.GetTypes()
                    .Select(x => x.GetCustomAttribute<MigrationAttribute>())
                    .Where(x => x != null)
                    .Max(x => x.Version));
            }
        }

        public override string RemoteIpAddress
        {
            get { throw new NotSupportedException(); }
        }

        public override int PortNumber
        {
            get { throw new NotSupportedException(); }
        }

        public override string GetContextKey()
        {
            return string.Format("Transient {0}", ConnectionString);
        }
    }
}
