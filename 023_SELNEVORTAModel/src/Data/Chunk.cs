namespace SELNEVO.RTA.Model.Data
{
    /// <summary>
    /// A block of packed data messages covering a time span.
    /// </summary>
    public sealed class Chunk
    {
        public Chunk(long startTime, long endTime, ChunkData data)
        {
            StartTime = startTime;
            EndTime = endTime;
            Data = data;
        }

        public long StartTime { get; }

        public long EndTime { get; }

        public ChunkData Data { get; }
    }
}
