/*
 * Keeps the shared export configuration collection in one file under the platform's documents root
 * folder. Load empties the collection first. It then refills the collection from the deserialized
 * list only when the file exists and holds entries, so a missing or empty file leaves the
 * collection empty. Save copies the current entries into a new list and serializes it back to the
 * same path.
 */
using System.Collections.Generic;
using System.IO;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Plugins.ExportData.Service
{
    internal class ExportPersistenceService : IExportPersistenceService
    {
        private readonly IExportConfigurationCollection exportConfigurationCollection;
        private readonly string fileLocation;
        private readonly IFileSerializer fileSerializer;
        private readonly IFileSystemProvider fileSystemProvider;

        public ExportPersistenceService(IExportConfigurationCollection exportConfigurationCollection, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IFileSerializer fileSerializer, IFileSystemProvider fileSystemProvider)
        {
            this.exportConfigurationCollection = exportConfigurationCollection;
            this.fileSerializer = fileSerializer;
            this.fileSystemProvider = fileSystemProvider;
            // The path is fixed once here, so Load and Save always read and write the same file
            // for the lifetime of this instance.
            this.fileLocation = Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, "exportConfig.xec");
        }

        public void Load()
        {
            exportConfigurationCollection.Clear();
            if (!fileSystemProvider.FileExists(fileLocation))
                return;

            List<ExportConfiguration> dataExportConfigurations = fileSerializer.Deserialize<List<ExportConfiguration>>(fileLocation);

            if (dataExportConfigurations == null || dataExportConfigurations.Count == 0)
                return;

            exportConfigurationCollection.AddRange(dataExportConfigurations);
        }

        public void Save()
        {
            // The entries are copied into a plain List typed by the interface, so the serializer
            // receives a list rather than the collection object itself.
            var newConfigurationCollection = new List<IExportConfiguration>(exportConfigurationCollection);

            fileSerializer.Serialize(fileLocation, newConfigurationCollection, true);
        }
    }
}
