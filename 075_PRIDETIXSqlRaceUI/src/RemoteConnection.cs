using System.Windows.Forms;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// Remote connection. This holds remote address and naming information.
    /// </summary>
    public class RemoteConnection : ConnectionBase
    {
        private string remoteIPAddress;
        private int portNumber;

        internal RemoteConnection(string remoteIPAddress, int portNumber, string friendlyName)
            : base(friendlyName)
        {
            // Fields are set directly, so construction raises no change notifications.
            this.remoteIPAddress = remoteIPAddress;
            this.portNumber = portNumber;
        }

        /// <summary>
        /// The identifier - user-defined or system-generated.
        /// </summary>
        public override string Identifier
        {
            // Falls back to address and port only when FriendlyName is exactly empty; null is
            // returned as is.
            get { return FriendlyName != string.Empty ? FriendlyName : NonFriendlyIdentifier; }
        }

        /// <summary>
        /// The remote IP Address.
        /// </summary>
        public string RemoteIPAddress
        {
            get { return remoteIPAddress; }
            private set
            {
                remoteIPAddress = value;
                NotifyPropertyChanged("RemoteIPAddress");
            }
        }

        /// <summary>
        /// The port number.
        /// </summary>
        public int RemotePortNumber
        {
            get { return portNumber; }
            private set
            {
                portNumber = value;
                NotifyPropertyChanged("RemotePortNumber");
            }
        }

        /// <summary>
        /// The non friendly identifier (i.e. system-generated)
        /// </summary>
        public override string NonFriendlyIdentifier
        {
            get { return remoteIPAddress + ":" + portNumber; }
        }

        /// <summary>
        /// Gets the connection information
        /// </summary>
        public override ConnectionInformationBase GetConnectionInformation()
        {
            return new RemoteConnectionInformation(remoteIPAddress, portNumber);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public override string GetConnectionString()
        {
            return ConnectionStringParser.BuildRemoteConnectionString(RemoteIPAddress, portNumber);
        }

        /// <summary>
        /// Updates connection information. This will force the activation of the connection.
        /// </summary>
        internal void Update(string remoteAddress, int port, string friendlyName)
        {
            // Properties are used here so each change is announced before the connection test
            // below.
            RemoteIPAddress = remoteAddress;
            RemotePortNumber = port;
            FriendlyName = friendlyName;

            // Runs after every update, even when the values did not change.
            TestConnection();
        }
    }
}
