using System.Linq;
using System.Reflection;

namespace ZenteRix.Api
{
    /// <summary>
    /// <see cref="IAssemblyInfoProvider"/> reading the attributes of the program's entry assembly.
    /// </summary>
    public sealed class AssemblyInfoProvider : IAssemblyInfoProvider
    {
        private const string WebsiteMetadataKey = "Website";

        private static Assembly EntryAssembly => Assembly.GetEntryAssembly() ?? typeof(AssemblyInfoProvider).Assembly;

        public string GetCopyright() => EntryAssembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        public string GetProductName() => EntryAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? EntryAssembly.GetName().Name;

        public string GetWebsite() => EntryAssembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                                                   .FirstOrDefault(a => a.Key == WebsiteMetadataKey)?.Value ?? string.Empty;

        public string GetVersion() => EntryAssembly.GetName().Version?.ToString() ?? string.Empty;

        public string GetEntryAssemblyLocation() => EntryAssembly.Location;

        public string GetExecutingAssemblyLocation() => typeof(AssemblyInfoProvider).Assembly.Location;
    }
}
