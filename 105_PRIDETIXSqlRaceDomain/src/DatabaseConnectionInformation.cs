using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Connection information for a database reached directly, not through a remote server; the
    /// engine is read from the connection string.
    /// </summary>
    public class DatabaseConnectionInformation : ConnectionInformationBase
    {
        private readonly string connectionString;

        public DatabaseConnectionInformation(string connectionString)
        {
            this.connectionString = connectionString;
            DbEngine = DatabaseConnectionManager.GetDbEngine(connectionString);
        }

        public override string ConnectionString
        {
            get { return connectionString; }
        }

        public override string RemoteIpAddress
        {
            // A database connection is reached locally, not through a remote server.
            get { throw new NotSupportedException(); }
        }

        public override int PortNumber
        {
            get { throw new NotSupportedException(); }
        }

        public override string GetContextKey()
        {
            return string.Format("ConnectionString {0}", ConnectionString);
        }
    }
}
