/*
 * Reads the installed Internet Explorer major version from the registry and, when it is above 9,
 * writes a FEATURE_BROWSER_EMULATION value for the running process. The value is written under
 * both HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER, in both the normal and Wow6432Node paths, for the
 * process name with ".exe" and with ".vshost.exe". Callers use SetBrowserEmulationVersion. It
 * returns false when the version is 9 or lower or the process name cannot be read. Every registry
 * write swallows its own errors, so a true result does not mean any write took effect.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace ZenteRix.Plugins.WebBrowser.Helpers
{
    internal sealed class BrowserEmulation
    {
        internal static bool SetBrowserEmulationVersion()
        {
            int ieVersion = GetBrowserVersionFromRegistry();
            int mode;
            if (ieVersion > 9)
            {
                // Example: a registry version of 11 gives 11 * 1000 + 1 = 11001.
                mode = ieVersion * 1000 + 1;
            }
            else
            {
                // This branch also covers 0, which is what the lookup returns when no version
                // value could be read or parsed; nothing is written in that case.
                return false;
            }
            string appName = null;
            try
            {
                // Reading MainModule can throw; the empty catch then leaves appName null, which
                // makes the method return false.
                appName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                if (appName.EndsWith(".exe", StringComparison.Ordinal))
                {
                    // The comparison is ordinal, so only a lowercase ".exe" suffix is stripped, as
                    // in "Host.exe" to "Host"; FixBrowserVersion adds the suffixes back.
                    appName = appName.Remove(appName.Length - 4, 4);
                }
            }
            catch
            {
            }
            if (appName == null)
            {
                return false;
            }
            FixBrowserVersion(appName, mode);
            return true;
        }

        private static int GetBrowserVersionFromRegistry()
        {
            // All four value names are tried, and the highest major version parsed from any of
            // them wins.
            string[] VersionValueNames = { "svcVersion", "svcUpdateVersion", "Version", "W2kVersion" };
            int ret = 0;
            for (int i = 0; i < VersionValueNames.Length; ++i)
            {
                try
                {
                    // A missing value yields the default "0". A missing key yields null, which
                    // Convert.ToString turns into an empty string, and that is skipped.
                    string data = Convert.ToString(Registry.GetValue(
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer", VersionValueNames[i], "0"));
                    if (!String.IsNullOrEmpty(data))
                    {
                        // Keeps only the text before the first dot, so "11.1.17134.0" gives "11".
                        // A leading dot (n == 0) keeps the whole string, and TryParse then fails.
                        int n = data.IndexOf('.');
                        if (n > 0)
                        {
                            data = data.Substring(0, n);
                        }
                        int res;
                        if (Int32.TryParse(data, out res))
                        {
                            ret = Math.Max(ret, res);
                        }
                    }
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the same level for four combinations of hive and executable name.
        /// </summary>
        private static void FixBrowserVersion(string appName, int lvl)
        {
            FixBrowserVersionInRegistry("HKEY_LOCAL_MACHINE", appName + ".exe", lvl);
            FixBrowserVersionInRegistry("HKEY_CURRENT_USER", appName + ".exe", lvl);
            FixBrowserVersionInRegistry("HKEY_LOCAL_MACHINE", appName + ".vshost.exe", lvl);
            FixBrowserVersionInRegistry("HKEY_CURRENT_USER", appName + ".vshost.exe", lvl);
        }

        private static void FixBrowserVersionInRegistry(string root, string appName, int ieVer)
        {
            // Also can be HKEY_LOCAL_MACHINE dependent upon the security at time of installation
            try
            {
                // Also can be HKEY_LOCAL_MACHINE dependent upon the security at time of installation
                Registry.SetValue(root + @"\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",
                    appName, ieVer);
            }
            catch (Exception)
            {
            }

            // Each path has its own try, so a failed write to the first path does not stop the
            // write to the Wow6432Node path.
            try
            {
                Registry.SetValue(root + @"\SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\MAIN\FeatureControl\FEATURE_BROWSER_EMULATION",
                    appName, ieVer);
            }
            catch (Exception)
            {
            }            
        }
    }
}
