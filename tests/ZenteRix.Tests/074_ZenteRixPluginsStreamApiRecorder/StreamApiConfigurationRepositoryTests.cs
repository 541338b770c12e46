using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Platform.Serialization;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

namespace ZenteRix.Tests.P074
{
    /// <summary>
    /// The stream servers the recorder reads from are kept in the plug-in's configuration file: what
    /// is saved is read back as the reader's broker settings.
    /// </summary>
    public class StreamApiConfigurationRepositoryTests
    {
        [Fact]
        public void StreamServerConfigurationsAreSavedToTheirFileAndReadBack()
        {
            // Only the temporary folder exists; the "Stream API" folder under it has to be made by
            // Save.
            var file = Path.Combine(Directory.CreateTempSubdirectory("p074-").FullName, "Stream API", "StreamApiConfigurations.json");
            var serializer = new JsonFileSerializer();
            // Formats are chosen by file extension, so the ".json" file name finds this adapter.
            serializer.Register(".json", () => new JsonFormatAdapter());
            // Of these broker settings, only the strategy, broker URL, partition mappings and
            // domain are checked after loading.
            var saved = new StreamApiConfiguration("Track", Guid.NewGuid(), new StreamingApiConfiguration(StreamCreationStrategy.PartitionBased,
                "127.0.0.1:9092", new[] { new PartitionMapping("Main", 2) }, 13579, true, true, false, "", false, 3, 1, "trackside"));

            new StreamApiConfigurationRepository(serializer, new FileSystemProvider(), new SignalBus(), new Logger("P074")).Save(file, new List<IStreamApiConfiguration> { saved });
            // A second repository instance makes Load read the file rather than anything held by
            // the one that saved.
            var loaded = new StreamApiConfigurationRepository(serializer, new FileSystemProvider(), new SignalBus(), new Logger("P074")).Load(file).Single();

            Assert.Equal(("Track", saved.UniqueGuid), (loaded.Name, loaded.UniqueGuid));
            var broker = loaded.StreamingApiConfiguration;
            Assert.Equal((StreamCreationStrategy.PartitionBased, "127.0.0.1:9092", "trackside"), (broker.StreamCreationStrategy, broker.BrokerUrl, broker.Domain));
            Assert.Equal(new[] { ("Main", 2) }, broker.PartitionMappings.Select(x => (x.Stream, x.Partition)));
        }
    }
}
