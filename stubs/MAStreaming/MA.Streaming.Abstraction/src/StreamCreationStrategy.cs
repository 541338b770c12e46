// Stand-in for MA.Streaming.Abstraction.StreamCreationStrategy (stream broker client), written from its callers.
namespace MA.Streaming.Abstraction
{
    /// <summary>
    /// Whether streams become topics of their own or partitions of the data source's topic.
    /// </summary>
    public enum StreamCreationStrategy
    {
        PartitionBased,
        TopicBased
    }
}
