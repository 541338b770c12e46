/*
 * Holds a bloom filter's bit count M, its K, its set-bit fractions, and the statistics of the
 * block it came from.
 */
namespace SELNEVO.FFC.Diagnostics
{
    public class BloomFilterStatistics
    {
        public BlockStatistics Block { get; set; }
        public int M { get; set; }
        public int K { get; set; }
        public double MSetFraction { get; set; }
        public double KSetFraction { get; set; }
    }
}
