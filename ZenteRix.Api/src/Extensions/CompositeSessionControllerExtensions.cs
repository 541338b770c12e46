using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Extensions
{
    public static class CompositeSessionControllerExtensions
    {
        /// <summary>
        /// The composite session's manual offset in session time (nanoseconds): its time offset, or with an x-axis
        /// mapping its offset in the mapping's units turned into the time it takes from the session's start.
        /// </summary>
        public static long ToTimeOffset(this ICompositeSessionController compositeSession, IXAxisMappingInstance xAxisMappingInstance)
        {
            var manualOffset = compositeSession.ManualOffset;
            return ManualOffset.ToTimeOffset(compositeSession, xAxisMappingInstance, manualOffset.Time, manualOffset.Generic);
        }

        /// <summary>
        /// The composite session's manual offset as the user reads it: in seconds, or with an x-axis mapping in the
        /// mapping's units.
        /// </summary>
        public static double ToGenericOffset(this ICompositeSessionController compositeSession, IXAxisMappingInstance xAxisMappingInstance)
        {
            var manualOffset = compositeSession.ManualOffset;
            return xAxisMappingInstance == null ? manualOffset.Time / 1e9 : manualOffset.Generic;
        }

        /// <summary>
        /// How far the composite session's times lie from the primary's: compared sessions are shown on their own
        /// times, so only the offset given moves a session that is not the primary; the primary does not move.
        /// </summary>
        public static long OffsetFromPrimary(this ICompositeSessionController compositeSession, long offset)
        {
            return compositeSession.IsPrimary ? 0 : offset;
        }

        /// <summary>
        /// <see cref="OffsetFromPrimary(ICompositeSessionController, long)"/> of the session's default offset.
        /// </summary>
        public static long OffsetFromPrimary(this ICompositeSessionController compositeSession)
        {
            return compositeSession.OffsetFromPrimary(compositeSession.DefaultOffset);
        }
    }
}
