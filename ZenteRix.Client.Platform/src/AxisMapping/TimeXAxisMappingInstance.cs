using System;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.AxisMapping
{
    /// <summary>
    /// The time axis: the axis value is the time itself (ns), so it has no units of its own; a value into a lap is the
    /// time since the lap's start (the composite session's start outside its laps).
    /// </summary>
    public sealed class TimeXAxisMappingInstance : IXAxisMappingInstance
    {
        public const string Name = "Time";

        private readonly ICompositeSessionContainerController compositeSessionContainerController;

        public TimeXAxisMappingInstance(ICompositeSessionContainerController compositeSessionContainerController)
        {
            this.compositeSessionContainerController = compositeSessionContainerController;
        }

        public string MappingName => Name;

        public string DisplayUnits => null;

        public bool HasParameterInputs => false;

        /// <summary>
        /// Never raised: the time axis has nothing to set up.
        /// </summary>
        public event EventHandler MappingSetupComplete;

        public IGenericAxisAdapter GetAxis()
        {
            return new GenericAxisAdapter(this, compositeSessionContainerController);
        }

        public double GetLapXAxisStartValue(int lapIndex)
        {
            return compositeSessionContainerController.PrimaryCompositeSession.Laps[lapIndex].StartTime;
        }

        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSessionController, long time, long movement)
        {
            return movement;
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSessionController, long timestamp)
        {
            return timestamp;
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp)
        {
            return timestamp;
        }

        public long CalculateTimeFromAbsoluteValue(ICompositeSessionController compositeSessionController, double value)
        {
            return (long)value;
        }

        public double GetValueIntoLapOf(ICompositeSessionController compositeSession, long time)
        {
            return time - LapStartOf(compositeSession, time);
        }

        public double GetLapLength(ICompositeSessionController compositeSession, ILap lap)
        {
            return (lap.EndTime ?? compositeSession.EndTime) - lap.StartTime;
        }

        /// <summary>
        /// The time that lies the value into the lap of the start time, whichever way the search runs.
        /// </summary>
        public long CalculateTimeFromValue(ICompositeSessionController compositeSession, long startTime, PanningDirection direction, double value)
        {
            return LapStartOf(compositeSession, startTime) + (long)value;
        }

        public long CalculateTimeFromValue(long startTime, PanningDirection direction, double value)
        {
            return CalculateTimeFromValue(compositeSessionContainerController.PrimaryCompositeSession, startTime, direction, value);
        }

        private static long LapStartOf(ICompositeSessionController compositeSession, long time)
        {
            return compositeSession.GetLapUnderPoint(time)?.StartTime ?? compositeSession.StartTime;
        }
    }
}
