using System;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The offset the user gives a compared composite session: in session time (nanoseconds) and in
    /// the units of the x axis mapping it was set in.
    /// </summary>
    public readonly struct ManualOffset : IEquatable<ManualOffset>
    {
        public static readonly ManualOffset Zero = new ManualOffset(0, 0);

        public ManualOffset(long time, double generic)
        {
            Time = time;
            Generic = generic;
        }

        public long Time { get; }

        public double Generic { get; }

        /// <summary>
        /// The offset in session time (nanoseconds) of a composite session for an offset of this time, or with an
        /// x-axis mapping of this value in the mapping's units (the time it takes from the session's start).
        /// </summary>
        public static long ToTimeOffset(ICompositeSessionController compositeSession, IXAxisMappingInstance xAxisMappingInstance, long time, double generic)
        {
            if (xAxisMappingInstance == null)
            {
                return time;
            }

            var startValue = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(compositeSession, compositeSession.StartTime);
            return xAxisMappingInstance.CalculateTimeFromAbsoluteValue(compositeSession, startValue + generic) - compositeSession.StartTime;
        }

        public bool Equals(ManualOffset other) => Time == other.Time && Generic.Equals(other.Generic);

        public override bool Equals(object obj) => obj is ManualOffset other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Time, Generic);
    }
}
