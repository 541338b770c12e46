using ZenteRix.Api.Data;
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

        /// <summary>
        /// Whether the mapping reads parameters (the time axis reads none).
        /// </summary>
        bool HasParameterInputs { get; }

        /// <summary>
        /// Raised when the mapping was set up again (its configuration changed): values read before may differ now.
        /// </summary>
        event System.EventHandler MappingSetupComplete;

        /// <summary>
        /// The axis as the displays zoom over it.
        /// </summary>
        IGenericAxisAdapter GetAxis();

        /// <summary>
        /// The axis value at the start of the lap (by index) of the set's primary composite session.
        /// </summary>
        double GetLapXAxisStartValue(int lapIndex);

        /// <summary>
        /// The axis values spanned by moving on from the time by the movement (ns) in the composite session.
        /// </summary>
        double GetValueFromRelativeMovement(ICompositeSessionController compositeSessionController, long time, long movement);

        double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSessionController, long timestamp);

        /// <summary>
        /// The mapped value at the time in the set's primary session.
        /// </summary>
        double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp);

        long CalculateTimeFromAbsoluteValue(ICompositeSessionController compositeSessionController, double value);

        /// <summary>
        /// The mapped value at the time minus the value at the start of the lap the time is in.
        /// </summary>
        double GetValueIntoLapOf(ICompositeSessionController compositeSession, long time);

        /// <summary>
        /// The mapped value at the lap's end minus at its start.
        /// </summary>
        double GetLapLength(ICompositeSessionController compositeSession, ILap lap);

        /// <summary>
        /// From the start time, searching later (Right) or earlier (Left), the first time whose value into the lap reaches the value.
        /// </summary>
        long CalculateTimeFromValue(ICompositeSessionController compositeSession, long startTime, PanningDirection direction, double value);

        /// <summary>
        /// <see cref="CalculateTimeFromValue(ICompositeSessionController, long, PanningDirection, double)"/> on the set's primary composite session.
        /// </summary>
        long CalculateTimeFromValue(long startTime, PanningDirection direction, double value);
    }
}
