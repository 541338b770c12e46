/*
 * Enum of three kinds of metrics payload, numbered 0 to 2 by default.
 */
namespace PRIDETIX.OCS.Metrics
{
    enum MetricsType
    {
        ParameterData,
        EventData,
        Batch
    }
}
