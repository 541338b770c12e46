using System.Collections.Generic;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A named list of plugins. The list is stored as given, without a copy.
    /// </summary>
    internal sealed class AtlasPluginGroup : IAtlasPluginGroup
    {
        public AtlasPluginGroup(string name, IReadOnlyList<IAtlasPlugin> atlasPlugins)
        {
            Name = name;
            AtlasPlugins = atlasPlugins;
        }

        public string Name { get; }

        public IReadOnlyList<IAtlasPlugin> AtlasPlugins { get; }
    }
}
