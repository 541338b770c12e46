/*
 * Holds the byte sizes, block count and record count measured over one block or a run of blocks,
 * plus ratios derived from them.
 */
namespace SELNEVO.FFC.Diagnostics
{
    public class BlockStatistics
    {
        public long Offset { get; set; }
        public bool Encrypted { get; set; }
        public int SizeCompressed { get; set; }
        public int SizeUncompressed { get; set; }
        /// <summary>
        /// For example, 300 compressed bytes over 1200 uncompressed bytes gives 0.25. Double
        /// division means a zero SizeUncompressed yields NaN or Infinity rather than throwing.
        /// </summary>
        public double CompressionRatio { get { return (double)SizeCompressed / SizeUncompressed; } }
        public int Blocks { get; set; }
        public int Records { get; set; }
        /// <summary>
        /// A zero Blocks count gives NaN or Infinity in the same way.
        /// </summary>
        public double RecordsPerBlock { get { return (double)Records / Blocks; } }
    }
}
