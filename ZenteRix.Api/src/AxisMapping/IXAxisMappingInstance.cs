using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// An x-axis mapping applied to a set: converts between the sessions' times and the mapped axis.
    /// </summary>
    public interface IXAxisMappingInstance
    {
        string MappingName { get; }

        string DisplayUnits { get; }

        double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSessionController, long timestamp);

        /// <summary>
        /// The mapped value at the time in the set's primary session.
        /// </summary>
        double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp);

        long CalculateTimeFromAbsoluteValue(ICompositeSessionController compositeSessionController, double value);
    }
}
