// Stand-in for ActiproSoftware.Products.ActiproLicenseManager (Actipro WPF controls): keeps the licence the application registers.
namespace ActiproSoftware.Products
{
    /// <summary>
    /// Holds the licensee and key that the application registers at start-up. Nothing is checked
    /// or unlocked by it.
    /// </summary>
    public static class ActiproLicenseManager
    {
        private static string registeredLicensee;
        private static string registeredLicenseKey;

        public static void RegisterLicense(string licensee, string licenseKey)
        {
            registeredLicensee = licensee;
            registeredLicenseKey = licenseKey;
        }
    }
}
