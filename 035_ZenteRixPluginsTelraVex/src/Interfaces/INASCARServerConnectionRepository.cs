/*
 * Saves server connections to a file path and loads them back.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using System.Collections.Generic;

    internal interface INASCARServerConnectionRepository
    {
        void Save(string filePath, IList<INASCARServerConnection> elbetiaServerConnections);

        /// <summary>
        /// Load returns a concrete List, while Save accepts any IList.
        /// </summary>
        List<INASCARServerConnection> Load(string filePath);
    }
}
