/*
 * View model for one lap marker. Its label joins the marker label with the lap duration and tracks
 * whether this is the fastest lap. Lap start and end fall back from the marker timestamps to the
 * individual session's times, then to the composite session's. Selecting the lap pauses a primary
 * session's panner, zooms the timebase to the lap and puts the point at its middle.
 */
using System;

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    internal class LapMarkerViewModel : MarkerViewModel
    {
        private const string FastestLapTag = "f";

        public LapMarkerViewModel(ICompositeSessionController compositeSession, ISessionController session, ISessionService sessionService, IMarker marker) :
            base(compositeSession, marker)
        {
            this.sessionService = sessionService;
            this.session = session;
        }

        public override string Label
        {
            get
            {
                var lapTime = LapTime.ToTimeSpan();
                // A positive duration is shown as minutes, seconds and milliseconds, so a TimeSpan
                // of 83.456 s gives 01:23.456. Otherwise the start time is shown through
                // ToTimeString with argument 3.
                string lapTimeText = (lapTime.TotalMilliseconds > 0) ? lapTime.ToString(@"mm\:ss\.fff") : LapStartTime.ToTimeString(3);

                var markerLabel = Marker.Label;
                //Remove the F from the marker label if it is the fastest lap
                bool endHasFastestLapTag = markerLabel.EndsWith(FastestLapTag, StringComparison.Ordinal);
                // Keeps the trailing tag in step with IsFastestLap: "L5" becomes "L5f" for the
                // fastest lap, and "L5f" becomes "L5" for any other lap. The match is
                // case-sensitive, and only one character is stripped.
                if (IsFastestLap)
                {
                    if (!endHasFastestLapTag) markerLabel += FastestLapTag;
                }
                else if (endHasFastestLapTag) markerLabel = markerLabel.Remove(markerLabel.Length - 1);

                return markerLabel + " : " + lapTimeText;
            }
        }

        /// <summary>
        /// With no marker timestamp, the session's time is used, and then the composite session's.
        /// The session is also null after disposal.
        /// </summary>
        public long LapStartTime => Marker.StartTimestamp ?? session?.StartTime ?? CompositeSession.StartTime;

        public long LapEndTime => Marker.EndTimestamp ?? session?.EndTime ?? CompositeSession.EndTime;

        /// <summary>
        /// This is zero or negative when the end does not follow the start; Label then shows the
        /// start time instead.
        /// </summary>
        public long LapTime => LapEndTime - LapStartTime;

        public bool IsFastestLap
        {
            get => isFastestLap;
            set
            {
                // Assigning the same value raises nothing. A change also notifies Label, because
                // the tag in the label depends on this flag.
                if (isFastestLap == value) return;

                isFastestLap = value;
                NotifyPropertyChanged(nameof(Label));
                NotifyPropertyChanged(nameof(IsFastestLap));
            }
        }

        public override void Update(IMarker marker)
        {
            Marker = marker;
            // The field is written directly rather than through the setter, so all three
            // notifications fire even when the fastest-lap state is unchanged.
            isFastestLap = Marker.IsFastestLap();
            NotifyPropertyChanged(nameof(Label));
            NotifyPropertyChanged(nameof(EndTimestamp));
            NotifyPropertyChanged(nameof(IsFastestLap));
        }

        public override void OnSelected()
        {
            ICompositeSessionController currentSession = CompositeSession;

            if (currentSession.IsPrimary)
                sessionService.GetCompositeSessionContainerController(currentSession.Key)?.PausePanner();

            // Example: a lap from 1000 to 3000 sets the timebase to that range and the point to
            // 2000, using integer division.
            long width = LapTime;
            long mid = LapStartTime + (width / 2);

            currentSession.SetTimebase(LapStartTime, LapEndTime, true);
            currentSession.SetPoint(mid);
        }

        protected override void OnDisposeManagedResources()
        {
            // After this, LapStartTime and LapEndTime can only fall back to the composite
            // session's times.
            session = null;
            base.OnDisposeManagedResources();
        }

        private readonly ISessionService sessionService;
        private ISessionController session;
        private bool isFastestLap;
    }
}
