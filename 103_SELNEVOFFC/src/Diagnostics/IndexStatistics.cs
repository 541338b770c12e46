/*
 * Combines the statistics for a bloom filter, a summary index block and its index blocks. Totals
 * are summed over whichever of the three parts are set.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.FFC.Diagnostics
{
    public class IndexStatistics
    {
        public BloomFilterStatistics BloomFilter { get; set; }
        public BlockStatistics SummaryBlock { get; set; }
        public BlockStatistics IndexBlocks { get; set; }

        /// <summary>
        /// The sums skip any part left null. For example, a filter of 1024 bytes, a summary of 200
        /// and index blocks of 5000 compressed bytes give 6224.
        /// </summary>
        public int SizeCompressed { get { return AllBlockStatistics().Sum(b => b.SizeCompressed); } }
        public int SizeUncompressed { get { return AllBlockStatistics().Sum(b => b.SizeUncompressed); } }
        public double CompressionRatio { get { return (double)SizeCompressed / SizeUncompressed; } }

        public int Keys { get; set; }
        /// <summary>
        /// With 500 index records and 200 keys this gives 2.5. It returns NaN rather than dividing
        /// when Keys is zero.
        /// </summary>
        public double RecordsPerKey { get { return Keys != 0 ? (double)IndexBlocks.Records / Keys : double.NaN; } }

        /// <summary>
        /// Yields the bloom filter's block, the summary and the index blocks in that order, leaving
        /// out any that are null.
        /// </summary>
        IEnumerable<BlockStatistics> AllBlockStatistics()
        {
            if (BloomFilter != null) { yield return BloomFilter.Block; }
            if (SummaryBlock != null) { yield return SummaryBlock; }
            if (IndexBlocks != null) { yield return IndexBlocks; }
        }
    }
}
