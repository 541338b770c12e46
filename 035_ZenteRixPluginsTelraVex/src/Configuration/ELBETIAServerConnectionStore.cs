/*
 * Keeps the server connections in memory and mirrors every change to one file under the
 * environment's documents root. After each Add, AddRange or Remove it hands the whole list to the
 * repository. GetConnectionsList reloads the list from disk and replaces the in-memory one. The
 * constructor starts with an empty list, so GetConnectionsList should be called before any change;
 * otherwise the save writes only the items added since.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using ActiproSoftware.Windows.Extensions;
    using ZenteRix.Api;
    using ZenteRix.Plugins.TelraVex.Interfaces;
    using ZenteRix.Plugins.TelraVex.Properties;

    internal class ELBETIAServerConnectionStore : INASCARServerConnectionStore
    {
        private readonly string fileName =
            $"{Resources.ServerConnectionsFileName}.{Resources.ELBETIAServerConnectionFileExtension}";

        private IList<INASCARServerConnection> connections;
        
        private readonly INASCARServerConnectionRepository repository;
        private readonly IAtlasEnvironmentInfoProvider environmentInfoProvider;

        public ELBETIAServerConnectionStore(INASCARServerConnectionRepository repository, IAtlasEnvironmentInfoProvider environmentInfoProvider)
        {
            this.repository = repository;
            this.environmentInfoProvider = environmentInfoProvider;
            this.connections = new List<INASCARServerConnection>();
        }

        public void AddRange(IList<INASCARServerConnection> elbetiaServerConnections)
        {
            connections.AddRange(elbetiaServerConnections);
            repository.Save(FilePath, connections);
        }

        public void Add(INASCARServerConnection elbetiaServerConnection)
        {
            connections.Add(elbetiaServerConnection);
            repository.Save(FilePath, connections);
        }

        public void Remove(INASCARServerConnection elbetiaServerConnection)
        {
            // Removal matches by Identifier, so a different object with the same Guid still
            // removes the stored one. The file is saved even when nothing matched.
            var connectionToRemove = connections.FirstOrDefault(c => c.Identifier == elbetiaServerConnection.Identifier);

            if (connectionToRemove != null)
            {
                connections.Remove(connectionToRemove);
            }

            repository.Save(FilePath, connections);
        }

        public INASCARServerConnection Get(Guid identifier)
        {
            // Searches only the in-memory list, so it returns null for every identifier until
            // GetConnectionsList has loaded the file.
            return connections.FirstOrDefault(x => x.Identifier == identifier);
        }

        public IList<INASCARServerConnection> GetConnectionsList()
        {
            if (File.Exists(FilePath))
            {
                // Load may return null, as the repository shows, and an empty list is used in its place.
                connections = repository.Load(FilePath) ?? new List<INASCARServerConnection>();
            }
            else
            {
               connections = new List<INASCARServerConnection>();
            }

            return connections;
        }

        private string GetServerConnectionsFolderLocation()
        {
            return Path.Combine(environmentInfoProvider.MyDocumentsAtlasRootFolder,
                Resources.ServerConnectionsFolderName);
        }

        private string FilePath
        {
            // Recomputed from the environment provider on every read rather than stored.
            get { return Path.Combine(GetServerConnectionsFolderLocation(), fileName); }
        }
    }
}
