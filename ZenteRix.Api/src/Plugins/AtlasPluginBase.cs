using System;
using System.Reflection;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// Base of the plug-ins: the versions come from the plug-in's own assembly; the name, display name,
    /// identifier and initialisation are the plug-in's.
    /// </summary>
    public abstract class AtlasPluginBase : IAtlasPlugin
    {
        protected AtlasPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider)
        {
            PluginVersion = pluginVersion;
            AssemblyInfoProvider = assemblyInfoProvider;
        }

        public abstract Guid Identifier { get; }

        public abstract string Name { get; protected set; }

        public abstract string DisplayName { get; protected set; }

        public string AssemblyVersion => PluginAssembly.GetName().Version?.ToString();

        public string AssemblyFileVersion => PluginAssembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;

        protected IPluginVersion PluginVersion { get; }

        protected IAssemblyInfoProvider AssemblyInfoProvider { get; }

        protected Assembly PluginAssembly => GetType().Assembly;

        public abstract void Initialise();
    }
}
