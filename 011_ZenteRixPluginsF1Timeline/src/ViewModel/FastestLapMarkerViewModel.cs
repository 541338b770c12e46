/*
 * Marker view model for the fastest lap. When selected, it ignores its own marker's timestamps and
 * recomputes the fastest lap's start and end from the composite session through
 * CompositeSessionHelper. It then zooms the timebase to that range and centres the point on it.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Helpers;
using ZenteRix.Plugins.F1Timeline.Properties;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public class FastestLapMarkerViewModel : MarkerViewModel
    {
        public FastestLapMarkerViewModel(ICompositeSessionController compositeSession, IMarker marker, ISessionService sessionService) :
            base(compositeSession, marker)
        {
            this.sessionService = sessionService;
        }

        public override string Description => "Select the fastest lap in the session";

        public override string Label => Resources.FastestLapTitle;

        public override void OnSelected()
        {
            ICompositeSessionController currentSession = CompositeSession;

            CompositeSessionHelper.CalculateFastestLapStartAndEndTimes(currentSession, out var targetFastestLapStartTime, out var targetFastestLapEndTime);

            //Do nothing if these values are empty.
            if (!targetFastestLapStartTime.HasValue || !targetFastestLapEndTime.HasValue) return;

            // The panner is paused only for a primary session, and only when the session service
            // returns a container controller for its key; this happens before the timebase
            // changes.
            if (currentSession.IsPrimary)
                sessionService.GetCompositeSessionContainerController(currentSession.Key)?.PausePanner();

            SelectAndCentreRange(targetFastestLapStartTime.Value, targetFastestLapEndTime.Value);
        }

        private readonly ISessionService sessionService;
    }
}
