// Stand-in for MA.Streaming.Abstraction.IStreamingApiConfiguration (stream broker client), written from its callers.
using System.Collections.Generic;

namespace MA.Streaming.Abstraction
{
    /// <summary>
    /// Where the broker is and how streams are laid out on it.
    /// </summary>
    public interface IStreamingApiConfiguration
    {
        StreamCreationStrategy StreamCreationStrategy { get; }

        string BrokerUrl { get; }

        IReadOnlyList<PartitionMapping> PartitionMappings { get; }

        /// <summary>
        /// The broker domain the streams belong to.
        /// </summary>
        string Domain { get; }
    }
}
