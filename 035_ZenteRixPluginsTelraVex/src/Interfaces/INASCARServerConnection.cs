/*
 * One server connection: a Guid identifier, server address, display name, auto-record switch and
 * credentials object.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using System;
    using Configuration;

    internal interface INASCARServerConnection
    {
        Guid Identifier { get; set; }
        string Server { get; set; }
        string FriendlyName { get; set; }
        bool AutoRecordEnabled { get; set; }
        ELBETIAServerCredentials Credentials { get; set; }
    }
}
