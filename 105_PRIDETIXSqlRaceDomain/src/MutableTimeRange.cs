namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A time range whose bounds are moved while a deferred data request is cut and merged.
    /// </summary>
    public class MutableTimeRange
    {
        public MutableTimeRange(long startTime, long endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public override string ToString()
        {
            return $"{StartTime} - {EndTime}";
        }
    }
}
