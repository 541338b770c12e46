/*
 * Mutable data for one saved server connection: display name, Guid identifier, server address,
 * auto-record flag and credentials, exposed through INASCARServerConnection.
 */
using ZenteRix.Plugins.TelraVex.Configuration;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Properties;

namespace ZenteRix.Plugins.TelraVex.Recorder
{
    internal class ELBETIAServerConnection : INASCARServerConnection
    {
        public string FriendlyName { get; set; }
        public System.Guid Identifier { get; set; }

        public string Server { get; set; }
        
        public bool AutoRecordEnabled { get; set; }

        public ELBETIAServerCredentials Credentials { get; set; }
    }
}
