/*
 * Holds the four file paths that make up one connection's credentials, with no checks of its own.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration
{
    internal class ELBETIAServerCredentials
    {
        public string CredentialsFilePath { get; set; }
        public string CAFilePath { get; set; }
        public string KeyFilePath { get; set; }
        public string CertFilePath { get; set; }
    }
}
