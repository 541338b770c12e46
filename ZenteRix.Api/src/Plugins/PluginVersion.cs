using System;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// The plug-in interface version is the version of this API assembly.
    /// </summary>
    public sealed class PluginVersion : IPluginVersion
    {
        public Version Version => typeof(IAtlasPlugin).Assembly.GetName().Version;
    }
}
