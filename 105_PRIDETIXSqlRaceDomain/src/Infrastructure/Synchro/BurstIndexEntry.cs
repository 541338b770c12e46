/*
 * Immutable value recording where one burst lives: its time range, its position in a slot and its
 * size. SynchroBurstIndex stores these keyed by start timestamp and passes them to its range
 * callbacks.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    internal struct BurstIndexEntry
    {
        private readonly TimeRange timeRange;
        /// <summary>
        /// Position and size are stored as given; the constructor does no range checks.
        /// </summary>
        private readonly int positionInSlot;
        private readonly int burstSize;

        public BurstIndexEntry(TimeRange timeRange, int positionInSlot, int burstSize)
        {
            this.timeRange = timeRange;
            this.positionInSlot = positionInSlot;
            this.burstSize = burstSize;
        }

        public TimeRange TimeRange
        {
            get { return timeRange; }
        }

        public long EndTime
        {
            get { return timeRange.EndTime; }
        }

        public int PositionInSlot
        {
            get { return positionInSlot; }
        }

        public int BurstSize
        {
            get { return burstSize; }
        }

        public override string ToString()
        {
            return $"TimeRange {TimeRange}, PositionInSlot {PositionInSlot}, BurstSize {BurstSize}";
        }
    }
}
