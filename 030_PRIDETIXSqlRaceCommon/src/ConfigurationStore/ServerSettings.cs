/*
 * Holds the remoting listener settings: an enabled flag, an IP address, a connection string and
 * the port. The port is kept both as the stored text PortNumber and as the parsed integer Port.
 * Every assignment to PortNumber, in the value constructor and in Populate, is followed by
 * SetPortNumber so that Port stays in step with it. GetSettings writes only the text form, and
 * Port is rebuilt from that text when the list is loaded again.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents the configurable settings for SQLRacePM remoting.
    /// </summary>
    internal class ServerSettings
    {
        public const string EncryptionKey = "<server-settings-encryption-key>"; // Changing this will prevent existing configuration data from being read.
		public const string Name = "ServerOptions";
        /// <summary>
        /// These key names are matched by Populate and written by GetSettings, so they must stay
        /// identical in both places.
        /// </summary>
        const string ServerDatabaseConnection = "ServerDatabaseConnection";
        const string ServerPortNumber = "ServerPortNumber";
        const string ServerEnabled = "ServerEnabled";
        const string ServerIpAddress = "ServerIpAddress";

        public ServerSettings(List<Setting> settings)
        {
            Populate(settings);
        }

        public ServerSettings(bool serverEnabled, string serverPort, string serverIpAddress, string connectionString)
        {
            ListenerEnabled = serverEnabled;

            PortNumber = serverPort;
            // This call must follow the assignment above. Without it, Port would keep its default
            // of 0 regardless of the text.
            SetPortNumber();

            IpAddress = serverIpAddress;
            ConnectionString = connectionString;
        }

        public string IpAddress { get; private set; }
        public string ConnectionString { get; private set; }

        public string PortNumber { get; private set; }
        public int Port { get; private set; }
        public bool ListenerEnabled { get; private set; }

        /// <summary>
        /// Properties without a matching entry keep their defaults, which are null strings, false
        /// and Port 0. Unrecognised names fall through every branch. Duplicate names overwrite
        /// earlier ones, so the last one wins. The ServerEnabled value must be a boxed bool for the
        /// cast to succeed.
        /// </summary>
        private void Populate(List<Setting> settings)
        {
            if (settings != null)
            {
                foreach (Setting setting in settings)
                {
                    if (setting.Name == ServerPortNumber)
                    {
                        PortNumber = (string) setting.Value;
                        SetPortNumber();
                    }
                    else if (setting.Name == ServerIpAddress )
                    {
                        IpAddress = (string)setting.Value;
                    }
                    else if (setting.Name == ServerDatabaseConnection )
                    {
                        ConnectionString = (string)setting.Value;
                    }
                    else if( setting.Name == ServerEnabled )
                    {
                        ListenerEnabled = (bool)setting.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Port is left out because it is derived from PortNumber whenever settings are loaded.
        /// </summary>
        public List<Setting> GetSettings()
        {
            return new List<Setting>
                       {
                           new Setting(ServerDatabaseConnection, ServerDatabaseConnection, ConnectionString, false),
                           new Setting(ServerEnabled, ServerEnabled, ListenerEnabled, false),
                           new Setting(ServerIpAddress, ServerIpAddress, IpAddress, false),
                           new Setting(ServerPortNumber, ServerPortNumber, PortNumber, false)
                       };
        }

        private void SetPortNumber()
        {
            Int32 port;
            // Any text that does not parse as a 32-bit integer gives 0, including null, empty or
            // out-of-range values. For example, "5000" gives 5000 and "abc" gives 0.
            if (Int32.TryParse(PortNumber, out port))
            {
                Port = port;
            }
            else
            {
                Port = 0;
            }
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("ServerEnabled {0}, IpAddress: {1}, ConnectionString: {2}, PortNumber: {3}", ListenerEnabled, IpAddress, ConnectionString, PortNumber);
        }
    }
}
