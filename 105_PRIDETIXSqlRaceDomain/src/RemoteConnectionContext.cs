using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Context for a connection to a database served by a remote SQL Race server. The connection
    /// string is the remote form naming address, port and the server's own connection string,
    /// which LocalConnectionString holds.
    /// </summary>
    internal class RemoteConnectionContext : ConnectionContextBase
    {
        private readonly string remoteIpAddress;
        private readonly int portNumber;

        public RemoteConnectionContext(string remoteIpAddress, int portNumber, string localConnectionString)
        {
            this.remoteIpAddress = remoteIpAddress;
            this.portNumber = portNumber;
            LocalConnectionString = localConnectionString;
            IsRemote = true;
        }

        /// <summary>
        /// The connection string of the database as the remote server opens it.
        /// </summary>
        public string LocalConnectionString { get; }

        public override string DataSource
        {
            // Remote connections report no local data source.
            get { return string.Empty; }
        }

        public override DbEngine DbEngine
        {
            // Remote connections report no local engine.
            get { return DbEngine.None; }
        }

        public override string ConnectionString
        {
            get { return ConnectionStringParser.BuildRemoteConnectionString(remoteIpAddress, portNumber, LocalConnectionString); }
        }

        public override string DatabaseVersion
        {
            // The database version is known only to the server.
            get { throw new NotSupportedException(); }
        }

        public override string RemoteIpAddress
        {
            get { return remoteIpAddress; }
        }

        public override int PortNumber
        {
            get { return portNumber; }
        }

        public override string GetContextKey()
        {
            return string.Format("ConnectionString {0}, IsReadonly {1}", ConnectionString, IsReadonly);
        }
    }
}
