/*
 * Reads and writes the list of stream API configurations in one file through the injected
 * serializer and file system. Failures go to the logger and out as status messages on the signal
 * bus rather than being thrown. Load keeps the last list it read in a field and returns that list
 * when the file is missing or cannot be deserialized, so callers get the earlier result, or an
 * empty list before any successful load. Save creates the folder, copies an existing file to a
 * backup once per path for this instance, then serializes. Both methods hold fileLock while
 * touching the file.
 */
using System.Collections.Generic;
using System.IO;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Exceptions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Properties;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options
{
    internal class StreamApiConfigurationRepository : IStreamApiConfigurationRepository
    {
        private readonly object fileLock = new object();
        /// <summary>
        /// Holds the backup paths this instance has already written. A path is added after its
        /// first copy, so later saves leave that backup holding the file as it was before the first
        /// save.
        /// </summary>
        private readonly HashSet<string> backupCatalog;
        private readonly IFileSerializer fileSerializer;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private List<IStreamApiConfiguration> streamApiConfigurations;

        public StreamApiConfigurationRepository(
            IFileSerializer fileSerializer,
            IFileSystemProvider fileSystemProvider,
            ISignalBus signalBus,
            ILogger logger)
        {
            this.fileSerializer = fileSerializer;
            this.fileSystemProvider = fileSystemProvider;
            this.signalBus = signalBus;
            this.logger = logger;
            this.backupCatalog = new HashSet<string>();
            this.streamApiConfigurations = new List<IStreamApiConfiguration>();
        }

        public List<IStreamApiConfiguration> Load(string filePath)
        {
            // A missing file is only a warning: the field is left as it was and returned.
            if (!this.fileSystemProvider.FileExists(filePath))
            {
                this.logger.Warning($"Stream API connection file is not found at {filePath}");

                this.signalBus.SendStatusMessage($"Stream API configuration file is not found at {filePath}",
                    StatusMessageState.Warning);

                return this.streamApiConfigurations;
            }

            try
            {
                lock (this.fileLock)
                {
                    // The field is replaced only when deserialization succeeds; on the caught
                    // exception it keeps its previous list.
                    this.streamApiConfigurations =
                        this.fileSerializer
                            .Deserialize<List<IStreamApiConfiguration>>(filePath);
                }
            }
            catch (AtlasWorkbookDeserialisationException e)
            {
                this.logger.Error($"Unable to deserialize Stream API configuration file {filePath}", e);
                this.signalBus.SendStatusMessage($"Unable to deserialize Stream API configuration file {filePath}", StatusMessageState.Information);

                return this.streamApiConfigurations;
            }

            return this.streamApiConfigurations;
        }

        public void Save(string filePath, IReadOnlyList<IStreamApiConfiguration> newStreamingApiConfigurations)
        {
            try
            {
                lock (this.fileLock)
                {
                    var streamApiConfigDirectoryPath = this.fileSystemProvider.GetDirectoryName(filePath);
                    this.fileSystemProvider.CreateFolder(streamApiConfigDirectoryPath);

                    var backupFilePath = $"{filePath}{Resources.BackupFileExtension}";

                    // Example: the first save to an existing file copies it to the path plus
                    // BackupFileExtension and records that path. A second save to the same path
                    // skips the copy and overwrites only the main file.
                    if (this.fileSystemProvider.FileExists(filePath) && !this.backupCatalog.Contains(backupFilePath))
                    {
                        this.fileSystemProvider.CopyFile(filePath, backupFilePath);
                        this.backupCatalog.Add(backupFilePath);
                    }

                    this.fileSerializer.Serialize(filePath, newStreamingApiConfigurations, true);
                }
            }
            catch (System.Exception e)
            {
                // Any exception is logged and reported here, so Save never throws and its caller
                // cannot tell from the call that it failed.
                this.logger.Error($"Unable to save Stream API configuration file at {filePath}", e);
                this.signalBus.SendStatusMessage($"Unable to save Stream API configuration file at {filePath}",
                    StatusMessageState.Error);
            }
        }
    }
}
