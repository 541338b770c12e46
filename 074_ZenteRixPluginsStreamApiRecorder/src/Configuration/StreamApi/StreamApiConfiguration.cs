/*
 * Holds a named stream API configuration, identified by a GUID, that wraps a streaming API
 * connection configuration. All three values are fixed at construction and exposed read-only. The
 * static factory builds a new default instance on every call, so callers never share one object.
 */
using System;

using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;

using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi
{
    internal class StreamApiConfiguration : IStreamApiConfiguration
    {
        public StreamApiConfiguration(string name, Guid uniqueGuid, IStreamingApiConfiguration streamingApiConfiguration)
        {
            Name = name;
            StreamingApiConfiguration = streamingApiConfiguration;
            UniqueGuid = uniqueGuid;
        }

        public string Name
        {
            get;
        }

        public Guid UniqueGuid
        {
            get;
        }

        public IStreamingApiConfiguration StreamingApiConfiguration 
        { 
            get; 
        }

        public static IStreamApiConfiguration CreateEmptyStreamApiConfiguration()
        {
            // The defaults use topic-based stream creation and an empty partition mapping array.
            // The remaining positional arguments are passed to the StreamingApiConfiguration
            // constructor as given.
            return new StreamApiConfiguration(
                "",
                Guid.Empty,
                new StreamingApiConfiguration(
                    StreamCreationStrategy.TopicBased,
                    "localhost:9092",
                    Array.Empty<PartitionMapping>(),
                    13579,
                    true,
                    true,
                    false,
                    "",
                    false,
                    3,
                    1,
                    null)
            );
        }
    }
}
