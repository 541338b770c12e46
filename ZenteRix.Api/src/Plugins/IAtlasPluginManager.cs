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

        /// <summary>
        /// The initialised plug-ins of the group: the plug-ins registered as I{group}Plugin (e.g. "Atlas" for
        /// IAtlasPlugin, "ParameterBrowser" for IAtlasParameterBrowserPlugin).
        /// </summary>
        IEnumerable<IAtlasPlugin> GetEnabledPlugins(string groupName);

        /// <summary>
        /// The initialised plug-ins of the type.
        /// </summary>
        IEnumerable<T> GetEnabledPluginsOfType<T>();
    }
}
