/*
 * Reads and writes the list of server connections as one file through the injected serializer and
 * file system abstraction, and reports failures as status messages on the signal bus. Save makes
 * sure the folder exists, copies an existing file to a backup beside it at most once per
 * repository instance, then serializes the whole list over the file. Load returns the last list it
 * loaded successfully, so it returns null when nothing has loaded yet.
 */
namespace ZenteRix.Plugins.TelraVex.Configuration
{
    using System;
    using System.Collections.Generic;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Exceptions;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Api.Status;
    using ZenteRix.Plugins.TelraVex.Interfaces;
    using ZenteRix.Plugins.TelraVex.Properties;
    using ZenteRix.Platform.Interfaces;

    internal class ELBETIAServerConnectionRepository : INASCARServerConnectionRepository
    {
        private const string BackupExtension = ".bak";

        private readonly IFileSerializer fileSerializer;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Backup paths already written by this instance. The set lives only in memory, so a new
        /// repository instance makes a backup again.
        /// </summary>
        private readonly HashSet<string> backupCatalog = new HashSet<string>();
        private List<INASCARServerConnection> connections;

         public ELBETIAServerConnectionRepository(ISignalBus signalBus,
            IFileSerializer fileSerializer,
            IFileSystemProvider fileSystemProvider,
             ILogger logger)
        {
            this.signalBus = signalBus;
            this.fileSerializer = fileSerializer;
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
        }

        public void Save(string filePath,
                         IList<INASCARServerConnection> elbetiaServerConnections)
        {
            try
            {
                var directory = fileSystemProvider.GetDirectoryName(filePath);
                fileSystemProvider.CreateFolder(directory);

                // Example: for a file servers.cfg the backup path is servers.cfg.bak, in the same
                // folder.
                var backupFilePath = filePath + BackupExtension;

                if (fileSystemProvider.FileExists(filePath))
                {
                    // If the backup catalog doesn't include the backup file path, copy the
                    // current file over the backup path, and update the backup catalog to include
                    // the existing file path. This ensures we only make a single backup of the
                    // file in this session.
                    if (!backupCatalog.Contains(backupFilePath))
                    {
                        fileSystemProvider.CopyFile(filePath, backupFilePath);
                        backupCatalog.Add(backupFilePath);
                    }
                }

                fileSerializer.Serialize(filePath, elbetiaServerConnections, true);
            }
            catch (Exception ex)
            {
                // Any failure, including folder creation or the backup copy, is logged and
                // reported as an error status instead of being thrown, so callers carry on without
                // an exception.
                logger.Error("Exception saving connections: " + filePath, ex);

                signalBus.SendStatusMessage($"An error occurred saving server connections to: {filePath}.",
                    StatusMessageState.Error);
            }
        }

        public List<INASCARServerConnection> Load(string filePath)
        {
            // A missing file only raises a warning; deserialisation is still attempted below.
            if (!fileSystemProvider.FileExists(filePath))
            {
                signalBus.SendStatusMessage(string.Format(Resources.ServerConnectionsFileNotFound, filePath),
                    StatusMessageState.Warning);
            }

            try
            {
                connections = fileSerializer.Deserialize<List<INASCARServerConnection>>(filePath);
            }
            catch (AtlasWorkbookDeserialisationException dex)
            {
                // Only this exception type is caught, and the inner message is preferred when
                // there is one. On this path the connections field is not assigned, so the
                // previous list, or null, is returned.
                signalBus.SendStatusMessage(dex.InnerException?.Message ?? dex.Message,
                    StatusMessageState.Error);
            }
            
            return connections;
        }
        
    }
}
