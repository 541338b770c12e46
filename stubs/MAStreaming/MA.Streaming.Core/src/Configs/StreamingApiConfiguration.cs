// Stand-in for MA.Streaming.Core.Configs.StreamingApiConfiguration (stream broker client), written from its callers.
using System.Collections.Generic;
using MA.Streaming.Abstraction;

namespace MA.Streaming.Core.Configs
{
    /// <summary>
    /// Settings of a connection to a stream broker.
    /// </summary>
    public class StreamingApiConfiguration : IStreamingApiConfiguration
    {
        public StreamingApiConfiguration(StreamCreationStrategy streamCreationStrategy, string brokerUrl,
            IReadOnlyList<PartitionMapping> partitionMappings, int streamApiPort, bool integrateSessionManagement,
            bool integrateDataFormatManagement, bool useRemoteKeyGenerator, string remoteKeyGeneratorServiceAddress,
            bool batchingResponses, int initialisationTimeoutSeconds, int prometheusMetricPort, string domain)
        {
            StreamCreationStrategy = streamCreationStrategy;
            BrokerUrl = brokerUrl;
            PartitionMappings = partitionMappings;
            Domain = domain;
        }

        public StreamCreationStrategy StreamCreationStrategy { get; }
        public string BrokerUrl { get; }
        public IReadOnlyList<PartitionMapping> PartitionMappings { get; }
        public string Domain { get; }
    }
}
