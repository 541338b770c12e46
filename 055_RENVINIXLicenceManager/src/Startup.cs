namespace RENVINIX.LicenceManager
{
    internal static class Startup
    {
        /// <summary>
        /// Passes the command-line arguments unchanged to SilentLicenceManager; nothing else runs
        /// at startup.
        /// </summary>
        private static void Main(string[] args)
        {
            SilentLicenceManager.ApplyLicence(args);
        }
    }
}
