/*
 * Holds one sample's value, status and timestamp, and formats all three into a single readable
 * line.
 */
namespace ZenteRixSessionApi
{
    public struct DataPoint
    {
        public double Value;
        public DataStatus Status;
        public long Timestamp;
        public override string ToString()
        {
            return string.Format("Value: {0}, Status: {1}, Timestamp: {2}", Value, Status, Timestamp);
        }
    }
}
