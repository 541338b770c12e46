using ZenteRix.Api.Data.Panning;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using SELNEVO.Core;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Data.Errors.Interfaces;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Zoom;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A composite session of a set: one or more sessions shown as one, with its laps, parameters,
    /// time base, cursor point and compare settings.
    /// </summary>
    public interface ICompositeSessionController
    {
        event EventHandler<TimebaseChangedEventArgs> TimebaseChanged;

        event EventHandler<PointChangedEventArgs> PointChanged;

        CompositeSessionIdentifier InstanceIdentifier { get; }

        CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        CompositeSessionKey Key { get; }

        string Identifier { get; }

        IReadOnlyList<ISessionController> SessionControllers { get; }

        long StartTime { get; }

        long EndTime { get; }

        /// <summary>
        /// The end time grew (new data arrived in one of the sessions).
        /// </summary>
        event EventHandler EndTimeChanged;

        bool IsPrimary { get; }

        bool Enabled { get; }

        SessionState State { get; }

        CompositeSessionMode CompositeSessionMode { get; set; }

        /// <summary>
        /// A detail of one of its sessions changed.
        /// </summary>
        event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;

        SessionCompareMode SessionCompareMode { get; }

        bool AutoFitLaps { get; }

        double AutoFitLimit { get; }

        short CompareLapNumber { get; }

        ManualOffset ManualOffset { get; set; }

        SessionKey CompareLapSessionKey { get; }

        /// <summary>
        /// The id of the lap compared (of the session with <see cref="CompareLapSessionKey"/>).
        /// </summary>
        int CompareLapId { get; }

        /// <summary>
        /// The time the session's data move by before any manual offset: in a lap compare mode the start of its compare lap
        /// less the start of the primary's lap under its point, so the laps line up; else 0.
        /// </summary>
        long DefaultOffset { get; }

        /// <summary>
        /// Whether the session's traces are drawn each in its parameter's colour instead of the session's colour.
        /// </summary>
        bool RainbowModeEnabled { get; set; }

        /// <summary>
        /// Whether the session's traces are shown beside the other sessions' (true until hidden).
        /// </summary>
        bool TraceVisibility { get; set; }

        /// <summary>
        /// The laps that overlap the timebase shown.
        /// </summary>
        IEnumerable<ILap> GetLapsForCurrentTimebase();

        /// <summary>
        /// The alias of the set it is loaded into; empty when the set has none.
        /// </summary>
        string SetAlias { get; }

        /// <summary>
        /// The summary of its leading session; null before one is loaded.
        /// </summary>
        ISessionSummary SessionSummary { get; }

        /// <summary>
        /// The team (consortium) id its leading session was recorded for.
        /// </summary>
        uint TeamId { get; }

        IReadOnlyList<ILap> Laps { get; }

        /// <summary>
        /// The composite session as the workbook keeps it (its sessions, the leading one first).
        /// </summary>
        CompositeSessionModel CompositeSessionModel { get; }

        IReadOnlyList<IParameter> Parameters { get; }

        IDataRange Timebase { get; }

        /// <summary>
        /// The ranges shown before each zoom, oldest first; undoing a zoom goes back along it.
        /// </summary>
        IList<ZoomItem> ZoomHistory { get; }

        /// <summary>
        /// True while the zoom history holds a step to go back to.
        /// </summary>
        bool CanUndoZoom { get; }

        long Point { get; }

        ILap GetLap(int lapNumber);

        /// <summary>
        /// The lap with the id in the session with the key.
        /// </summary>
        ILap GetLap(int lapId, SessionKey sessionKey);

        ILap GetFastestLap();

        /// <summary>
        /// The lap the time (ns) falls in; null when it is in none.
        /// </summary>
        ILap GetLapUnderPoint(long point);

        /// <summary>
        /// The markers of the session's sessions (laps included), each with the key of its session.
        /// </summary>
        IImmutableList<(IMarker marker, SessionKey sessionKey)> Markers { get; }

        event EventHandler LapsRebuilt;

        /// <summary>
        /// The session's parameters changed.
        /// </summary>
        event EventHandler ParametersChanged;

        event EventHandler<ColorChangedEventArgs> ColorPropertyChanged;

        /// <summary>
        /// Shows or hides the session's functions (raises ShowFunctionsChanged).
        /// </summary>
        void NotifyShowFunctionsChanged(bool showFunctions);

        void NotifyShowSlowRowParametersChanged(bool showSlowRowParameters);

        void NotifyShowVirtualParametersChanged(bool showVirtualParameters);

        event EventHandler<ShowParameterGroupEventArgs> ShowFunctionsChanged;

        event EventHandler<ShowParameterGroupEventArgs> ShowSlowRowParametersChanged;

        event EventHandler<ShowParameterGroupEventArgs> ShowVirtualParametersChanged;

        event EventHandler MarkerAdded;

        /// <summary>
        /// The date the session's times (ns) count from.
        /// </summary>
        DateTime SessionEpochDate { get; }

        /// <summary>
        /// Shows the time range; with notify, TimebaseChanged is raised.
        /// </summary>
        void SetTimebase(long start, long end, bool notify);

        /// <summary>
        /// Shows the range (as <see cref="SetTimebase(long, long, bool)"/>).
        /// </summary>
        void SetTimebase(IDataRange range, bool notify);

        /// <summary>
        /// The session's data can be read: it is loaded, holds a session and is not being removed.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// The session is being unloaded.
        /// </summary>
        bool IsRemoving { get; }

        /// <summary>
        /// The timebase zoomed in or out (<see cref="CalculateZoomTimebase(long, long, bool, bool, bool)"/> of the timebase shown).
        /// </summary>
        IDataRange CalculateZoomTimebase(bool isMouseZoom, bool keepEnd, bool zoomIn);

        /// <summary>
        /// The range zoomed in (a shorter range) or out (a longer one): by half (twice) for a zoom command, by a smaller step
        /// for a mouse-wheel zoom; about its end when keepEnd (live data arrives at the end), else about its centre.
        /// </summary>
        IDataRange CalculateZoomTimebase(long start, long end, bool isMouseZoom, bool keepEnd, bool zoomIn);

        /// <summary>
        /// The range brought within the session's data: moved inside it keeping its length when keepLength (no longer than
        /// the session's), else cut at the session's start and end.
        /// </summary>
        IDataRange GetValidRange(long start, long end, bool keepLength);

        /// <summary>
        /// Moves the cursor; with notify, PointChanged is raised.
        /// </summary>
        void SetPoint(long point, bool notify = true);

        event EventHandler<SessionAddedEventArgs> SessionAdded;

        event EventHandler<SessionRemovedEventArgs> SessionRemoved;

        event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;

        event EventHandler<SessionStateChangedEventArgs> StateChanged;

        /// <summary>
        /// The lap the cursor point falls in; null when it is in none.
        /// </summary>
        ILap GetLapUnderCurrentPoint();

        /// <summary>
        /// Removes the marker from the session with the key (MarkerAdded/LapsRebuilt follow the next sync).
        /// </summary>
        void RemoveMarker(IMarker marker, SessionKey sessionKey);

        void AddOrUpdateMarker(IMarker marker, SessionKey sessionKey);

        /// <summary>
        /// Writes the session's changed markers to the stored session.
        /// </summary>
        void SyncMarkers(SessionKey sessionKey);

        AtlasColor Color { get; set; }

        IParameter GetParameterByIdentifier(string parameterIdentifier);

        /// <summary>
        /// The identifiers of the session's parameters.
        /// </summary>
        IEnumerable<string> GetParameterIdentifiers();

        IEnumerable<IParameterGroup> ParameterGroups { get; }

        /// <summary>
        /// The parameter sets of the group with the identifier.
        /// </summary>
        IEnumerable<IParameterSet> GetParametersForGroup(string groupIdentifier);

        bool IsDisposed { get; }

        /// <summary>
        /// The event definitions of the session's configurations.
        /// </summary>
        IEnumerable<IEventDefinition> EventDefinitions { get; }

        /// <summary>
        /// The error definitions of the session's configurations.
        /// </summary>
        IEnumerable<IErrorDefinition> ErrorDefinitions { get; }

        /// <summary>
        /// Whether the composite session is shown on the displays.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Raised when the manual offset changed.
        /// </summary>
        event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        /// <summary>
        /// The time (ns) of the reference cursor.
        /// </summary>
        long ReferencePoint { get; }

        /// <summary>
        /// Moves the reference cursor (the set's PrimaryCompositeSessionReferencePointChanged follows for the primary).
        /// </summary>
        void SetReferencePoint(long point);

        /// <summary>
        /// Whether the reference cursor is shown.
        /// </summary>
        bool IsReferenceCursorEnabled { get; set; }

        /// <summary>
        /// Raised (sender = the composite session) when its fastest lap changed.
        /// </summary>
        event EventHandler<NewFastestLapEventArgs> NewFastestLap;

        /// <summary>
        /// The session's errors as synchronised so far.
        /// </summary>
        IImmutableList<ErrorData> Errors { get; }

        /// <summary>
        /// True while the errors are still being read.
        /// </summary>
        bool ErrorsSynchronizing { get; }

        event EventHandler ErrorsSynchronized;

        /// <summary>
        /// The number of the set the composite session is loaded into (0 while it is in none).
        /// </summary>
        int SetNumber { get; }

        /// <summary>
        /// Moves the point to the start of the composite session.
        /// </summary>
        void MoveToSessionStart();

        /// <summary>
        /// Moves the point to the end of the composite session.
        /// </summary>
        void MoveToSessionEnd();

        /// <summary>
        /// Shows the lap (by id, of the session with the key): the time base becomes the lap, the point its middle.
        /// </summary>
        void SetTimeBaseToLapId(int lapId, SessionKey sessionKey);

        /// <summary>
        /// Shows the laps from the first to the last given: the time base runs from the first's start to the last's end.
        /// </summary>
        void SetTimeBaseToLaps(int startLapId, SessionKey startLapSessionKey, int endLapId, SessionKey endLapSessionKey);

        /// <summary>
        /// Shows the whole composite session.
        /// </summary>
        void SetTimebaseToAllLaps();

        /// <summary>
        /// Shows the timed laps: from the first significant lap's start to the last one's end.
        /// </summary>
        void SetTimebaseToTimedLaps();

        /// <summary>
        /// Halves the time base about its middle (while live, keeping its end).
        /// </summary>
        void ZoomIn(PanningState panningState);

        /// <summary>
        /// Doubles the time base about its middle (while live, keeping its end), within the session.
        /// </summary>
        void ZoomOut(PanningState panningState);
    }
}
