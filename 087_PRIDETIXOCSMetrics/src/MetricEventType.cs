/*
 * Byte-backed enum of four metric event levels, numbered 0 to 3.
 */
namespace PRIDETIX.OCS.Metrics
{
    public enum MetricEventType: byte
    {
        High = 0,
        Medium = 1,
        Low = 2,
        Debug = 3
    }
}
