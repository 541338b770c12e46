namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Connection information for a database served by a remote SQL Race server: the server's
    /// address and port, and the server's own connection string for the database.
    /// </summary>
    public class RemoteConnectionInformation : ConnectionInformationBase
    {
        private readonly string remoteIpAddress;
        private readonly int portNumber;
        private readonly string localConnectionString;

        public RemoteConnectionInformation(string remoteIpAddress, int portNumber, string localConnectionString)
        {
            this.remoteIpAddress = remoteIpAddress;
            this.portNumber = portNumber;
            this.localConnectionString = localConnectionString;
            IsRemote = true;
        }

        /// <summary>
        /// The connection string of the database as the remote server opens it.
        /// </summary>
        public override string ConnectionString
        {
            get { return localConnectionString; }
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
            return ConnectionStringParser.BuildRemoteConnectionString(remoteIpAddress, portNumber, localConnectionString);
        }
    }
}
