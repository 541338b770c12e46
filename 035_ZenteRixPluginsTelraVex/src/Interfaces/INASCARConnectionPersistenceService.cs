/*
 * Contract for storing server connections: add or remove one, add many at once, or read all back.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using System.Collections.Generic;

    internal interface INASCARConnectionPersistenceService
    {
        void Add(INASCARServerConnection serverConnection);

        void Remove(INASCARServerConnection serverConnection);

        /// <summary>
        /// The configuration service calls this to seed its defaults.
        /// </summary>
        void AddRange(IList<INASCARServerConnection> serverConnections);

        IList<INASCARServerConnection> GetAll();
    }
}
