namespace PRIDETIX.SqlRaceDistribution.Messaging.Handshake
{
    /// <summary>
    /// What another server needs to accept this one: its name, the host and port of its Service
    /// Broker endpoint and the public part of the endpoint's certificate.
    /// </summary>
    public class DistributionServerDetails
    {
        public DistributionServerDetails(string serverName, string hostName, int port, byte[] certificate)
        {
            ServerName = serverName;
            HostName = hostName;
            Port = port;
            Certificate = certificate;
        }

        public string ServerName { get; }

        public string HostName { get; }

        public int Port { get; }

        public byte[] Certificate { get; }

        public string Address => "TCP://" + HostName + ":" + Port;
    }
}
