/*
 * Creates the lap-related marker view models. Ordinary lap markers come from the instance Create
 * method. The "all laps" and "all timed laps" entries are backed by shared placeholder markers,
 * and the fastest-lap entry wraps a private marker built from given timestamps. The injected
 * session service goes to the lap and fastest-lap view models, which use it to pause a primary
 * session's panner.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.F1Timeline.Helpers;
using ZenteRix.Plugins.F1Timeline.Properties;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    [ExcludeFromCodeCoverage]
    internal class LapMarkerViewModelFactory : ILapMarkerViewModelFactory, IMarkerViewModelFactory
    {
        /// <summary>
        /// One static instance is passed to every all-laps view model, and the next field likewise
        /// to every all-timed-laps view model.
        /// </summary>
        private static readonly EmptyMarker AllLapsMarker = new(WellKnownMarkers.AllLapsMarkerGuid);
        private static readonly EmptyMarker AllTimedLapsMarker = new(WellKnownMarkers.AllTimedLapsMarkerGuid);

        public LapMarkerViewModelFactory(ISessionService sessionService)
        {
            this.sessionService = sessionService;
        }

        public MarkerViewModel Create(ICompositeSessionController compositeSession, ISessionController session, IMarker marker)
        {
            return new LapMarkerViewModel(compositeSession, session, sessionService, marker);
        }

        public static AllLapsMarkerViewModel CreateAllLapsMarkerViewModel(ICompositeSessionController compositeSession)
        {
            return new AllLapsMarkerViewModel(compositeSession, AllLapsMarker);
        }

        public static AllTimedLapsMarkerViewModel CreateAllTimedLapsMarkerViewModel(ICompositeSessionController compositeSession)
        {
            return new AllTimedLapsMarkerViewModel(compositeSession, AllTimedLapsMarker);
        }

        /// <summary>
        /// The timestamps may be null; selecting the resulting view model recomputes the fastest
        /// lap range and does not read these values.
        /// </summary>
        public MarkerViewModel CreateFastestLapMarkerViewModel(ICompositeSessionController compositeSession, long? fastestMarkerStartTimestamp, long? fastestMarkerEndTimestamp)
        {
            var fastestLapMarker = new FastestLapMarker(fastestMarkerStartTimestamp, fastestMarkerEndTimestamp);
            return new FastestLapMarkerViewModel(compositeSession, fastestLapMarker, sessionService);
        }

        private readonly ISessionService sessionService;

        /// <summary>
        /// Minimal marker with a fixed guid, label and description and an empty property list.
        /// Since nothing sets them, PreviousMarkerGuid stays Guid.Empty and MarkerType stays null.
        /// </summary>
        private sealed class FastestLapMarker(long? startTimestamp, long? endTimestamp) : IMarker, IInterval
        {
            public string Description => "Select the fastest lap in the session";
            public Guid MarkerGuid => WellKnownMarkers.FastestLapMarkerGuid;
            public Guid PreviousMarkerGuid { get; }
            public string MarkerType { get; }
            public bool IsTransient { get; } = false;
            public string Label => Resources.FastestLapTitle;
            public ImmutableList<IMarkerProperty> Properties => ImmutableList<IMarkerProperty>.Empty;
            public long? StartTimestamp { get; set; } = startTimestamp;
            public long? EndTimestamp { get; set; } = endTimestamp;

            public void AddProperty(IMarkerProperty property)
            {
                // Adding any property throws, so the property list stays empty.
                throw new InvalidOperationException();
            }
        }
    }
}
