using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.XAxis
{
    /// <summary>
    /// Provides the behaviour to handle the defitinion of a Generic Timebase.
    /// This being the distance recorded within .ddp file version 3.0.0 or above.
    /// </summary>
    internal interface IGenericXAxisAssistant
    {
        IXAxisMappingInstance MappingInstance { get; }
        long GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(ICompositeSessionController session, long timestamp);
        double GetAbsoluteAxisRangeValue(long startPoint, long endPoint);
        double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController session, long timestamp);
        long GetAxisNanoValueIntoLapAtTimestamp(long timestamp);
        double GetAxisValueIntoLapAtTimestamp(long timestamp);
        double GetLapLength(ICompositeSessionController session, ILap lap);
        /// <summary>
        /// relativeDistance is measured from lastStartTime.
        /// </summary>
        long GetTimeFromRelativeDistance(ICompositeSessionController compositeSession, double relativeDistance, long lastStartTime);
        long GetTimeFromValueFromSessionStartAtAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue);
        /// <summary>
        /// Must be called when the mapping changes, or the conversions use the old mapping.
        /// </summary>
        void UpdateInstance(IXAxisMappingInstance xAxisMappingInstance);
    }
}
