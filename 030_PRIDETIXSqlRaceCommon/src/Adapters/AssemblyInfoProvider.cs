using System.Linq;
using System.Reflection;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal sealed class AssemblyInfoProvider : IAssemblyInfoProvider
    {
        public string GetCopyright()
        {
            var assemblyMetadata = GetAssemblyAttribute<AssemblyCopyrightAttribute>();
            if (assemblyMetadata == null)
            {
                return null;
            }
            
            return assemblyMetadata.Copyright;
        }

        /// <summary>
        /// Returns an empty string, not null, when no entry assembly exists.
        /// </summary>
        public string GetEntryAssemblyLocation()
        {
            var assembly = Assembly.GetEntryAssembly();
            return assembly != null 
                ? assembly.Location 
                : string.Empty;
        }

        /// <summary>
        /// Gives the location of the assembly holding this code, which can differ from the entry
        /// location when this library is loaded by another program.
        /// </summary>
        public string GetExecutingAssemblyLocation()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        public string GetProductName()
        {
            var assemblyMetadata = GetAssemblyAttribute<AssemblyProductAttribute>();
            if (assemblyMetadata == null)
            {
                return null;
            }
            
            return assemblyMetadata.Product;
        }

        public string GetVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Searches only the entry assembly, ignoring inherited attributes; SingleOrDefault gives
        /// null when the attribute is absent.
        /// </summary>
        private static TAttribute GetAssemblyAttribute<TAttribute>() where TAttribute : System.Attribute
        {
            Assembly identifyingAssembly = Assembly.GetEntryAssembly();
            if (identifyingAssembly == null) 
            {
                return null;
            }
            
            return identifyingAssembly
                .GetCustomAttributes(typeof (TAttribute), false)
                .Cast<TAttribute>()
                .SingleOrDefault();
        }
    }
}
