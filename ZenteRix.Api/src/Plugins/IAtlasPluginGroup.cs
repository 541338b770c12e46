using System.Collections.Generic;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// The initialised plug-ins registered under one plug-in interface (display, tool, recorder, ...).
    /// </summary>
    public interface IAtlasPluginGroup
    {
        string Name { get; }

        IReadOnlyList<IAtlasPlugin> AtlasPlugins { get; }
    }
}
