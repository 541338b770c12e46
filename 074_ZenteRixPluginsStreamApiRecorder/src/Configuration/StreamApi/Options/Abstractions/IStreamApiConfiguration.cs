using MA.Streaming.Abstraction;
using System;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions
{
    internal interface IStreamApiConfiguration
    {
        /// <summary>
        /// Get the user assigned name for the consumer
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the unique identifier for the consumer
        /// </summary>
        Guid UniqueGuid { get; }

        /// <summary>
        /// Streaming connection settings that go with this named entry.
        /// </summary>
        IStreamingApiConfiguration StreamingApiConfiguration { get; }
    }
}
