/*
 * Mutable row for the partition mapping grid: a stream name and its partition number.
 */
namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor
{
    public class PartitionMappingDto
    {
        public string StreamName { get; set; }

        public int Partition { get; set; }
    }
}
