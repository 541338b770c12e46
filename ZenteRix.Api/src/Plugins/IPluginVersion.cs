using System;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// The version of the plug-in interface that the program offers its plug-ins.
    /// </summary>
    public interface IPluginVersion
    {
        Version Version { get; }
    }
}
