/*
 * Reads version attributes from the assembly that contains this code through reflection.
 * GetAssemblyInformation collects the assembly, file and informational versions. GetProductVersion
 * uses only the file version, and GetProductVersionInfo parses that string into a System.Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIDETIX.SqlRace.Domain
{
    internal static class VersionInformation
    {
        /// <summary>
        /// Gets the assembly version and informational version for the current executing assembly.
        /// </summary>
        public static Dictionary<Attribute, string> GetAssemblyInformation()
        {
            // Keyed by the attribute instances found, so a lookup needs an equal attribute
            // instance, not a type.
            var versionData = new Dictionary<Attribute, string>();

            var currentAssembly = Assembly.GetExecutingAssembly();
            foreach (var attr in Attribute.GetCustomAttributes(currentAssembly))
            {
                // Each attribute is tested against the three version types; an attribute of any
                // other type adds nothing.
                var version = attr as AssemblyVersionAttribute;
                var fileVersion = attr as AssemblyFileVersionAttribute;
                var productVersion = attr as AssemblyInformationalVersionAttribute;
                if (version != null)
                {
                    versionData.Add(version, version.Version);
                }
                if (fileVersion != null)
                {
                    versionData.Add(fileVersion, fileVersion.Version);
                }
                if (productVersion != null)
                {
                    versionData.Add(productVersion, productVersion.InformationalVersion);
                }
            }
            return versionData;
        }

        /// <summary>
        /// Gets the version number of the application, as a string
        /// </summary>
        public static string GetProductVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Takes the first file-version attribute found, or null when the assembly has none.
            var attribute = Attribute.GetCustomAttributes(assembly).Where(x => x is AssemblyFileVersionAttribute).FirstOrDefault();
            if (attribute != null)
            {
                return ((AssemblyFileVersionAttribute)attribute).Version;
            }
            // An empty string signals that no file version attribute is present.
            return string.Empty;
        }

        /// <summary>
        /// Converts the version number of the application, to a version
        /// </summary>
        public static Version GetProductVersionInfo()
        {
            return new Version(GetProductVersion());
        }
    }
}
