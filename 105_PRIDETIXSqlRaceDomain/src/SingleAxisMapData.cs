/*
 * Holds one single-axis map: optional reference, raw X breakpoints and values at matching indexes.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal class SingleAxisMapData
    {
        public long? Reference { get; internal set; }
        public double[] BreakXPoints { get; internal set; }
        public double[] Values { get; internal set; }
    }
}
