using System.Collections.Generic;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// Finds the plug-ins registered in the container, initialises them, and lists those that initialised.
    /// </summary>
    public interface IAtlasPluginManager
    {
        void InitialisePlugins();

        IEnumerable<IAtlasPluginGroup> GetAllPluginGroups();

        IEnumerable<T> GetAllPluginsOfType<T>();
    }
}
