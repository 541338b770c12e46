using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Connection context of a transient (in-memory) session store: no database engine, no
    /// schema version, no data source. The connection string only names the store.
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
            // Nothing is stored, so there is no schema version to read.
            get { throw new NotSupportedException(); }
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
