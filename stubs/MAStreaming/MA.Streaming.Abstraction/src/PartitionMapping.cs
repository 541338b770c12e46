// Stand-in for MA.Streaming.Abstraction.PartitionMapping (stream broker client), written from its callers.
namespace MA.Streaming.Abstraction
{
    /// <summary>
    /// Stream name and the partition that carries it.
    /// </summary>
    public class PartitionMapping
    {
        public PartitionMapping(string stream, int partition)
        {
            Stream = stream;
            Partition = partition;
        }

        public string Stream { get; }

        public int Partition { get; }
    }
}
