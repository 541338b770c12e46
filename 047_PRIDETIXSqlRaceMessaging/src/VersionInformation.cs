using System;
using System.Linq;
using System.Reflection;

namespace PRIDETIX.SqlRace.Messaging
{
    /// <summary>
    /// Reads the version of the assembly that contains this class, for the api_version label of the
    /// server channel metrics.
    /// </summary>
    internal static class VersionInformation
    {
        /// <summary>
        /// Gets the file version of this assembly as a string, or an empty string when it has none.
        /// </summary>
        public static string GetProductVersion()
        {
            var attribute = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly()).OfType<AssemblyFileVersionAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Version : string.Empty;
        }
    }
}
