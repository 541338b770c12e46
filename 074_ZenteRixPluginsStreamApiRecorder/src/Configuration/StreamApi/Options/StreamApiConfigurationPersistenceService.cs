/*
 * Passes every call straight through to the injected configuration store, so adding, fetching,
 * listing and removing configurations all act on the store's own state, and this class holds none.
 * UpdateFilePath only sets the store's FilePath; what the store then reads or writes depends on
 * that value.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options
{
    using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

    internal class StreamApiConfigurationPersistenceService : IStreamApiConfigurationPersistenceService
    {
        private readonly IStreamApiConfigurationStore streamApiConfigurationStore;

        public StreamApiConfigurationPersistenceService(IStreamApiConfigurationStore streamApiConfigurationStore)
        {
            this.streamApiConfigurationStore = streamApiConfigurationStore;
        }

        public void Add(IStreamApiConfiguration streamApiConfiguration) => this.streamApiConfigurationStore.Add(streamApiConfiguration);

        public void AddRange(IReadOnlyList<IStreamApiConfiguration> streamApiConfigurations) => this.streamApiConfigurationStore.AddRange(streamApiConfigurations);

        public IStreamApiConfiguration Get(Guid uniqueGuid) => this.streamApiConfigurationStore.Get(uniqueGuid);

        /// <summary>
        /// Returns the list exactly as the store hands it back; no copy is made here.
        /// </summary>
        public IList<IStreamApiConfiguration> GetAll()
        {
            return this.streamApiConfigurationStore.GetStreamApiConfigurations();
        }

        public void Remove(IStreamApiConfiguration streamApiConfiguration) => this.streamApiConfigurationStore.Remove(streamApiConfiguration);

        public void UpdateFilePath(string filePath)
        {
            this.streamApiConfigurationStore.FilePath = filePath;
        }
    }
}
