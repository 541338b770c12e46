using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A plug-in described by its assembly: the identifier is the assembly's GUID (or one derived from
    /// the assembly name, so it stays the same from run to run), and Initialise sets the name (the
    /// assembly name after "ZenteRix.Plugins.") and the display name (the assembly title).
    /// </summary>
    public abstract class AtlasAssemblyPluginBase : AtlasPluginBase
    {
        private const string PluginAssemblyPrefix = "ZenteRix.Plugins.";

        protected AtlasAssemblyPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
        }

        public override Guid Identifier
        {
            get
            {
                var guid = PluginAssembly.GetCustomAttribute<GuidAttribute>();
                if (guid != null)
                {
                    return new Guid(guid.Value);
                }

                using (var md5 = MD5.Create())
                {
                    return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(PluginAssembly.GetName().Name)));
                }
            }
        }

        public override string Name { get; protected set; }

        public override string DisplayName { get; protected set; }

        public override void Initialise()
        {
            var assemblyName = PluginAssembly.GetName().Name;
            Name = assemblyName.StartsWith(PluginAssemblyPrefix, StringComparison.Ordinal)
                ? assemblyName.Substring(PluginAssemblyPrefix.Length)
                : assemblyName;
            DisplayName = PluginAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? Name;
        }
    }
}
