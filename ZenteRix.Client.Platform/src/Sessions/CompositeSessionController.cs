using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Client.Platform.Data;
using ZenteRix.Client.Platform.Data.Parameters;
using IParameter = ZenteRix.Api.Data.Parameters.IParameter;
using ILap = ZenteRix.Api.Data.ILap;
using SessionState = ZenteRix.Api.Data.Sessions.SessionState;
using ErrorData = ZenteRix.Api.Data.Errors.ErrorData;
using ZenteRix.Api.Data.Errors.Interfaces;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Data.Events.Interfaces;
using SessionCompareMode = ZenteRix.Api.Data.Sessions.SessionCompareMode;
using CompositeSessionMode = ZenteRix.Api.Data.Sessions.CompositeSessionMode;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// A composite session of a set: the SQL Race sessions loaded into it (the first leads), their laps,
    /// markers and parameters (each identifier once, the leading session's first), its time base and cursor.
    /// Marker edits are kept per session until <see cref="SyncMarkers"/> writes them to the stored session.
    /// </summary>
    public sealed class CompositeSessionController : ICompositeSessionController, IDisposable
    {
        /// <summary>
        /// Guards the session list, transient parameters, parameter list and pending marker edits.
        /// Events are always raised after the lock is released.
        /// </summary>
        private readonly object sync = new object();
        private readonly List<SessionController> sessions = new List<SessionController>();
        private readonly List<TransientParameter> transientParameters = new List<TransientParameter>();
        /// <summary>
        /// Pending edits per session, keyed by marker guid, so the latest edit of a marker wins. A
        /// guid is never pending both as an edit and as a removal for the same session.
        /// </summary>
        private readonly Dictionary<SessionKey, Dictionary<Guid, IMarker>> pendingMarkers = new Dictionary<SessionKey, Dictionary<Guid, IMarker>>();
        private readonly Dictionary<SessionKey, HashSet<Guid>> pendingMarkerRemovals = new Dictionary<SessionKey, HashSet<Guid>>();
        /// <summary>
        /// Replaced as a whole and never changed in place, so a reader holding an old list keeps a
        /// fixed snapshot.
        /// </summary>
        private List<IParameter> parameters = new List<IParameter>();
        private IDataRange timebase = new DataRange(0, 0);

        /// <summary>
        /// A zoom command halves or doubles the range; a mouse-wheel zoom takes a smaller step.
        /// </summary>
        private const double ZoomFactor = 2.0;
        /// <summary>
        /// Example: a mouse zoom in on a 1000 long range gives 800; a zoom command gives 500.
        /// </summary>
        private const double MouseZoomFactor = 1.25;
        private SessionState state = SessionState.Loading;
        private ManualOffset manualOffset = ManualOffset.Zero;
        private bool isReferenceCursorEnabled;
        /// <summary>
        /// The end time last seen by OnNewDataArrived, so an end time change is announced only
        /// once.
        /// </summary>
        private long lastEndTime;
        private AtlasColor color;
        private CompositeSessionMode compositeSessionMode = CompositeSessionMode.Overlaid;

        public CompositeSessionController(CompositeSessionIdentifier instanceIdentifier, CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            AtlasColor color)
        {
            InstanceIdentifier = instanceIdentifier;
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            Color = color;
        }

        public event EventHandler<TimebaseChangedEventArgs> TimebaseChanged;

        public event EventHandler<PointChangedEventArgs> PointChanged;

        public event EventHandler LapsRebuilt;

        public event EventHandler ParametersChanged;

        /// <summary>
        /// Raised when new data moved the end time of the composite session on.
        /// </summary>
        public event EventHandler EndTimeChanged;

        /// <summary>
        /// Raised when <see cref="CompositeSessionMode"/> was set to another mode.
        /// </summary>
        internal event EventHandler ModeChanged;

        public event EventHandler<ColorChangedEventArgs> ColorPropertyChanged;

        public event EventHandler<ShowParameterGroupEventArgs> ShowFunctionsChanged;

        public event EventHandler<ShowParameterGroupEventArgs> ShowSlowRowParametersChanged;

        public event EventHandler<ShowParameterGroupEventArgs> ShowVirtualParametersChanged;

        public event EventHandler MarkerAdded;

        public event EventHandler<SessionAddedEventArgs> SessionAdded;

        public event EventHandler<SessionRemovedEventArgs> SessionRemoved;

        public event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;

        public event EventHandler<SessionStateChangedEventArgs> StateChanged;

        public event EventHandler ErrorsSynchronized;

        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        /// <summary>
        /// A session of the composite session reports a new fastest lap.
        /// </summary>
        public event EventHandler<NewFastestLapEventArgs> NewFastestLap;

        internal event EventHandler ReferencePointChanged;

        internal event EventHandler ReferenceCursorStateChanged;

        public CompositeSessionIdentifier InstanceIdentifier { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionKey Key { get; } = CompositeSessionKey.NewKey();

        /// <summary>
        /// Null while no session is loaded.
        /// </summary>
        public string Identifier => PrimarySession?.Name;

        public IReadOnlyList<ISessionController> SessionControllers
        {
            get
            {
                lock (sync)
                {
                    // A copy, so callers can enumerate while sessions are added or removed.
                    return sessions.ToList();
                }
            }
        }

        /// <summary>
        /// Earliest start and latest end over all sessions; both 0 when there are none.
        /// </summary>
        public long StartTime => Sessions.Count == 0 ? 0 : Sessions.Min(s => s.StartTime);

        public long EndTime => Sessions.Count == 0 ? 0 : Sessions.Max(s => s.EndTime);

        public bool IsPrimary { get; internal set; }

        public bool Enabled { get; internal set; } = true;

        public bool IsVisible => Enabled;

        /// <summary>
        /// The time of the reference cursor.
        /// </summary>
        public long ReferencePoint { get; private set; }

        public bool IsReferenceCursorEnabled
        {
            get => isReferenceCursorEnabled;
            set
            {
                isReferenceCursorEnabled = value;
                ReferenceCursorStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SessionState State => state;

        public CompositeSessionMode CompositeSessionMode
        {
            get => compositeSessionMode;
            set
            {
                if (compositeSessionMode == value)
                {
                    return;
                }

                compositeSessionMode = value;
                ModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SessionCompareMode SessionCompareMode { get; internal set; } = SessionCompareMode.None;

        public bool AutoFitLaps { get; internal set; }

        public double AutoFitLimit { get; internal set; }

        public short CompareLapNumber { get; internal set; }

        public ManualOffset ManualOffset
        {
            get => manualOffset;
            set
            {
                manualOffset = value;
                OffsetChanged?.Invoke(this, new OffsetChangedEventArgs(value));
            }
        }

        public SessionKey CompareLapSessionKey { get; internal set; }

        public int CompareLapId { get; internal set; }

        public long DefaultOffset
        {
            get
            {
                // Only a lap compare on a session that is not primary is offset.
                if (IsPrimary || !SessionCompareMode.IsLapMode())
                {
                    return 0;
                }

                var compareLap = GetLap(CompareLapId, CompareLapSessionKey);
                var primaryLap = Container?.PrimaryCompositeSession?.GetLapUnderCurrentPoint();
                // Example: a compare lap starting at 5000 against a primary lap starting at 2000
                // gives 3000. The offset is 0 when either lap is missing.
                return compareLap == null || primaryLap == null ? 0 : compareLap.StartTime - primaryLap.StartTime;
            }
        }

        public bool RainbowModeEnabled { get; set; }

        public bool TraceVisibility { get; set; } = true;

        public IEnumerable<ILap> GetLapsForCurrentTimebase()
        {
            var timebase = Timebase;
            // Laps overlapping the time base, with an open lap running to EndTime. A lap that ends
            // exactly at the time base's start is left out.
            return Laps.Where(l => l.StartTime < timebase.End && (l.EndTime ?? EndTime) > timebase.Start);
        }

        public string SetAlias => Container?.Alias ?? string.Empty;

        public ZenteRix.Api.Data.Sessions.ISessionSummary SessionSummary => PrimarySession?.SessionSummary;

        public uint TeamId => PrimarySession?.Session.TeamId ?? 0;

        /// <summary>
        /// The set it is loaded into.
        /// </summary>
        internal CompositeSessionContainerController Container { get; set; }

        /// <summary>
        /// Rebuilt from every session's lap collection on each read, each lap tagged with its
        /// session's key.
        /// </summary>
        public IReadOnlyList<ILap> Laps => SqlRaceLap.Of(Sessions.SelectMany(s => s.Session.LapCollection.Select(l => (l, s.Key))));


        /// <summary>
        /// The composite session's sessions, the leading one first.
        /// </summary>
        public CompositeSessionModel CompositeSessionModel
        {
            get
            {
                // The index is 0 without a set and -1 when the set does not list this composite
                // session.
                var model = new CompositeSessionModel
                {
                    SessionCompareMode = SessionCompareMode,
                    InstanceIdentifier = InstanceIdentifier,
                    Enabled = Enabled,
                    Identifier = Identifier,
                    Index = Container?.CompositeSessions.ToList().IndexOf(this) ?? 0
                };
                model.Sessions.AddRange(Sessions.Select(s => s.SessionModel));
                return model;
            }
        }

        public IReadOnlyList<IParameter> Parameters
        {
            get
            {
                lock (sync)
                {
                    // Handed out without a copy; this relies on the list never being changed in
                    // place.
                    return parameters;
                }
            }
        }

        public IDataRange Timebase => timebase;

        public IList<ZenteRix.Api.Data.Zoom.ZoomItem> ZoomHistory { get; } = new List<ZenteRix.Api.Data.Zoom.ZoomItem>();

        public bool CanUndoZoom => ZoomHistory.Count > 0;

        public long Point { get; private set; }

        public IImmutableList<(IMarker marker, SessionKey sessionKey)> Markers =>
            Sessions.SelectMany(s => s.Markers.Select(m => (m, s.Key))).ToImmutableList();

        public DateTime SessionEpochDate => PrimarySession?.Session.TimeOfRecording.Date ?? DateTime.MinValue;

        /// <summary>
        /// The colour the composite session is drawn in; a new one is announced with <see cref="ColorPropertyChanged"/>.
        /// </summary>
        public AtlasColor Color
        {
            get => color;
            set
            {
                color = value;
                ColorPropertyChanged?.Invoke(this, new ColorChangedEventArgs(InstanceIdentifier, value));
            }
        }

        public int SetNumber => Container?.SetNumber ?? 0;

        /// <summary>
        /// A group identifier found in several sessions appears once, taken from the first session
        /// that holds it.
        /// </summary>
        public IEnumerable<IParameterGroup> ParameterGroups =>
            Sessions.SelectMany(s => s.Session.ApplicationGroups).GroupBy(g => g.Identifier)
                .Select(g => (IParameterGroup)new SqlRaceParameterGroup(g.First())).ToList();

        public bool IsDisposed { get; private set; }

        public bool IsAvailable => !IsDisposed && !IsRemoving && Sessions.Count > 0;

        /// <summary>
        /// Set by the session service when it starts to unload the composite session.
        /// </summary>
        public bool IsRemoving { get; internal set; }

        /// <summary>
        /// The same applies to event definitions by id and, below, to error definitions by name.
        /// </summary>
        public IEnumerable<IEventDefinition> EventDefinitions =>
            Sessions.SelectMany(s => s.Session.EventDefinitions).GroupBy(d => d.EventDefinitionId)
                .Select(g => (IEventDefinition)new SqlRaceEventDefinition(g.First())).ToList();

        public IEnumerable<IErrorDefinition> ErrorDefinitions =>
            Sessions.SelectMany(s => s.Session.ErrorDefinitions).GroupBy(d => d.ErrorDefinitionName)
                .Select(g => (IErrorDefinition)new SqlRaceErrorDefinition(g.First())).ToList();

        /// <summary>
        /// The errors that the loaded sessions hold, each with the time of its latest change.
        /// </summary>
        public IImmutableList<ErrorData> Errors =>
            Sessions.SelectMany(s => (IEnumerable<PRIDETIX.SqlRace.Domain.ErrorData>)s.Session.Errors ?? Array.Empty<PRIDETIX.SqlRace.Domain.ErrorData>())
                .Select(e => new ErrorData(e.Name, e.Description, e.Group, e.TimestampAndStatusSeries.Keys.DefaultIfEmpty().Max(),
                    e.TimestampAndStatusSeries.ToDictionary(p => p.Key, p => (ErrorStatus)(int)p.Value)))
                .ToImmutableList();

        /// <summary>
        /// Errors are read from the sessions on each access, so this never reports a
        /// synchronization in progress.
        /// </summary>
        public bool ErrorsSynchronizing => false;

        private List<SessionController> Sessions
        {
            get
            {
                lock (sync)
                {
                    // Callers work on this copy, so a session added or removed during their work
                    // does not change what they see.
                    return sessions.ToList();
                }
            }
        }

        /// <summary>
        /// Null when there are no sessions.
        /// </summary>
        private SessionController PrimarySession => Sessions.FirstOrDefault();

        /// <summary>
        /// Adds a loaded session; the first one leads, and the time base and cursor start over its whole range.
        /// </summary>
        public void AddSession(SessionController sessionController)
        {
            bool first;
            lock (sync)
            {
                // Decided under the same lock as the add, so of two concurrent adds only one
                // counts as first.
                first = sessions.Count == 0;
                sessions.Add(sessionController);
                parameters = BuildParameters();
            }

            // Subscriptions and events come after the lock is released, so no handler runs while
            // sync is held.
            sessionController.Session.NewFastestLap += OnNewFastestLap;
            sessionController.Session.NewDataArrived += OnNewDataArrived;
            sessionController.Session.ParametersAdded += OnSessionParametersChanged;
            sessionController.Session.FunctionParametersRemoved += OnSessionParametersChanged;
            sessionController.SessionDetailChanged += OnSessionDetailChanged;
            sessionController.StateChanged += OnSessionStateChanged;
            sessionController.Session.ErrorDataAdded += OnSessionErrorDataAdded;
            // Taken with the new session included, so adding it does not count as an end time
            // change at the next data arrival.
            lastEndTime = EndTime;
            SessionAdded?.Invoke(this, new SessionAddedEventArgs(sessionController));
            if (first)
            {
                PrimarySessionChanged?.Invoke(this, new PrimarySessionChangedEventArgs(sessionController.Key));
                // Only the first session resets the time base and cursor; later ones keep the
                // current view.
                SetTimebase(StartTime, EndTime, true);
                SetPoint(StartTime);
            }

            // The state leaves Loading here at the latest, because UpdateState never yields
            // Loading.
            UpdateState(sessionController.Key);

            ParametersChanged?.Invoke(this, EventArgs.Empty);
            LapsRebuilt?.Invoke(this, EventArgs.Empty);
            ErrorsSynchronized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes and closes the session with the key; false when the composite session holds none.
        /// </summary>
        public bool RemoveSession(SessionKey sessionKey)
        {
            SessionController removed;
            bool wasPrimary;
            lock (sync)
            {
                removed = sessions.FirstOrDefault(s => s.Key == sessionKey);
                if (removed == null)
                {
                    return false;
                }

                // Index 0 is the leading session; removing it makes the next one lead.
                wasPrimary = sessions.IndexOf(removed) == 0;
                sessions.Remove(removed);
                parameters = BuildParameters();
            }

            removed.Session.NewFastestLap -= OnNewFastestLap;
            removed.Session.NewDataArrived -= OnNewDataArrived;
            removed.Session.ParametersAdded -= OnSessionParametersChanged;
            removed.Session.FunctionParametersRemoved -= OnSessionParametersChanged;
            removed.SessionDetailChanged -= OnSessionDetailChanged;
            removed.StateChanged -= OnSessionStateChanged;
            removed.Session.ErrorDataAdded -= OnSessionErrorDataAdded;
            // The removed controller is disposed before SessionRemoved carries it, so handlers
            // must not use its session.
            removed.Dispose();
            SessionRemoved?.Invoke(this, new SessionRemovedEventArgs(sessionKey, removed));
            var primary = PrimarySession;
            // No new leading session is announced when the last session is removed.
            if (wasPrimary && primary != null)
            {
                PrimarySessionChanged?.Invoke(this, new PrimarySessionChangedEventArgs(primary.Key));
            }

            // With no sessions left, the state becomes Loaded.
            UpdateState(sessionKey);
            ParametersChanged?.Invoke(this, EventArgs.Empty);
            LapsRebuilt?.Invoke(this, EventArgs.Empty);
            ErrorsSynchronized?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void OnSessionErrorDataAdded(object sender, ItemErrorArgs e)
        {
            ErrorsSynchronized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a parameter held in memory; false when the composite session has a parameter of its identifier.
        /// </summary>
        public bool AddTransientParameter(TransientParameter parameter)
        {
            lock (sync)
            {
                // Checked against all parameters, session ones included, because BuildParameters
                // keeps only the first parameter of an identifier.
                if (parameters.Any(p => p.Identifier == parameter.Identifier))
                {
                    return false;
                }

                transientParameters.Add(parameter);
                parameters = BuildParameters();
            }

            ParametersChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Removes the parameter held in memory with the identifier; false when the composite session holds none.
        /// </summary>
        public bool RemoveTransientParameter(string parameterIdentifier)
        {
            lock (sync)
            {
                // Removes every transient parameter with the identifier.
                if (transientParameters.RemoveAll(p => p.Identifier == parameterIdentifier) == 0)
                {
                    return false;
                }

                parameters = BuildParameters();
            }

            ParametersChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public TransientParameter GetTransientParameter(string parameterIdentifier)
        {
            lock (sync)
            {
                return transientParameters.FirstOrDefault(p => p.Identifier == parameterIdentifier);
            }
        }

        public ILap GetLap(int lapNumber)
        {
            // Sessions can share lap numbers; this returns the first match in Laps.
            return Laps.FirstOrDefault(l => l.Number == lapNumber);
        }

        public ILap GetLap(int lapId, SessionKey sessionKey)
        {
            return Laps.FirstOrDefault(l => l.LapId == lapId && l.SessionKey == sessionKey);
        }

        public ILap GetFastestLap()
        {
            return Laps.OfType<SqlRaceLap>().FirstOrDefault(l => l.IsFastest);
        }

        public ILap GetLapUnderPoint(long point)
        {
            // The start is inclusive and the end exclusive; an open lap covers every later point.
            return Laps.FirstOrDefault(l => l.StartTime <= point && (!l.EndTime.HasValue || point < l.EndTime.Value));
        }

        public ILap GetLapUnderCurrentPoint()
        {
            return GetLapUnderPoint(Point);
        }

        public void NotifyShowFunctionsChanged(bool showFunctions)
        {
            ShowFunctionsChanged?.Invoke(this, new ShowParameterGroupEventArgs(showFunctions));
        }

        public void NotifyShowSlowRowParametersChanged(bool showSlowRowParameters)
        {
            ShowSlowRowParametersChanged?.Invoke(this, new ShowParameterGroupEventArgs(showSlowRowParameters));
        }

        public void NotifyShowVirtualParametersChanged(bool showVirtualParameters)
        {
            ShowVirtualParametersChanged?.Invoke(this, new ShowParameterGroupEventArgs(showVirtualParameters));
        }

        public void SetTimebase(long start, long end, bool notify)
        {
            // Not clamped to the sessions' range; Zoom passes its range through GetValidRange
            // first.
            timebase = new DataRange(start, end);
            if (notify)
            {
                TimebaseChanged?.Invoke(this, new TimebaseChangedEventArgs(timebase));
            }
        }

        public void SetTimebase(IDataRange range, bool notify)
        {
            SetTimebase(range.Start, range.End, notify);
        }

        public IDataRange CalculateZoomTimebase(bool isMouseZoom, bool keepEnd, bool zoomIn)
        {
            return CalculateZoomTimebase(timebase.Start, timebase.End, isMouseZoom, keepEnd, zoomIn);
        }

        public IDataRange CalculateZoomTimebase(long start, long end, bool isMouseZoom, bool keepEnd, bool zoomIn)
        {
            var factor = isMouseZoom ? MouseZoomFactor : ZoomFactor;
            // At least 1, so repeated zooming in never reaches an empty range. Example: 1000 long,
            // zoom out by mouse, gives 1250.
            var length = Math.Max(1L, (long)((end - start) * (zoomIn ? 1 / factor : factor)));
            // Example: for 0 to 1000 with a zoom command in, keeping the middle gives 250 to 750
            // and keeping the end gives 500 to 1000.
            var newStart = keepEnd ? end - length : start + (end - start) / 2 - length / 2;
            return new DataRange(newStart, newStart + length);
        }

        public IDataRange GetValidRange(long start, long end, bool keepLength)
        {
            if (!keepLength)
            {
                return new DataRange(Math.Max(start, StartTime), Math.Min(end, EndTime));
            }

            // The length is capped at the sessions' length, then the range is moved inside.
            // Example: sessions 0 to 1000 and request 900 to 1200 give 700 to 1000.
            var length = Math.Min(end - start, EndTime - StartTime);
            var validStart = Math.Max(StartTime, Math.Min(start, EndTime - length));
            return new DataRange(validStart, validStart + length);
        }

        public void SetPoint(long point, bool notify = true)
        {
            Point = point;
            if (notify)
            {
                PointChanged?.Invoke(this, new PointChangedEventArgs(point));
            }
        }

        public void SetReferencePoint(long point)
        {
            ReferencePoint = point;
            ReferencePointChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveMarker(IMarker marker, SessionKey sessionKey)
        {
            lock (sync)
            {
                // A removal cancels a pending edit of the same marker.
                Pending(pendingMarkers, sessionKey).Remove(marker.MarkerGuid);
                Pending(pendingMarkerRemovals, sessionKey).Add(marker.MarkerGuid);
            }
        }

        public void AddOrUpdateMarker(IMarker marker, SessionKey sessionKey)
        {
            lock (sync)
            {
                // An edit cancels a pending removal of the same marker.
                Pending(pendingMarkerRemovals, sessionKey).Remove(marker.MarkerGuid);
                Pending(pendingMarkers, sessionKey)[marker.MarkerGuid] = marker;
            }
        }

        public void SyncMarkers(SessionKey sessionKey)
        {
            // For a session not held here, pending edits are kept and nothing is raised.
            var session = Sessions.FirstOrDefault(s => s.Key == sessionKey)?.Session;
            if (session == null)
            {
                return;
            }

            List<Guid> removals;
            List<IMarker> changes;
            lock (sync)
            {
                removals = Pending(pendingMarkerRemovals, sessionKey).ToList();
                changes = Pending(pendingMarkers, sessionKey).Values.ToList();
                // Taken and cleared in one step, so edits made while writing wait for the next
                // sync.
                pendingMarkerRemovals.Remove(sessionKey);
                pendingMarkers.Remove(sessionKey);
            }

            // Edited markers are removed and added again, so an update replaces the stored marker.
            // The list is copied before removing from the collection it came from.
            foreach (var stored in session.Markers.Where(m => removals.Contains(m.MarkerGuid) || changes.Any(c => c.MarkerGuid == m.MarkerGuid)).ToList())
            {
                session.Markers.Remove(stored);
            }

            foreach (var marker in changes)
            {
                session.Markers.Add(new Marker(marker.StartTimestamp, marker.EndTimestamp, marker.Label, marker.MarkerType, marker.Description, marker.MarkerGuid.ToString()));
            }

            // Raised even when there were no pending edits.
            MarkerAdded?.Invoke(this, EventArgs.Empty);
            LapsRebuilt?.Invoke(this, EventArgs.Empty);
        }

        public IParameter GetParameterByIdentifier(string parameterIdentifier)
        {
            return Parameters.FirstOrDefault(p => p.Identifier == parameterIdentifier);
        }

        public IEnumerable<string> GetParameterIdentifiers()
        {
            return Parameters.Select(p => p.Identifier).ToList();
        }

        public IEnumerable<IParameterSet> GetParametersForGroup(string groupIdentifier)
        {
            // Session parameters match on their application name or on their group identifiers,
            // and a null group list never matches. Transient parameters match on their own groups.
            return Parameters.OfType<SqlRaceParameter>()
                .Where(p => p.ApplicationName == groupIdentifier || (p.Parameter.GroupIdentifiers?.Contains(groupIdentifier) ?? false))
                .Cast<IParameterSet>()
                .Concat(Parameters.OfType<TransientParameter>().Where(p => p.Groups.Contains(groupIdentifier)))
                .ToList();
        }

        /// <summary>
        /// Closes the composite session's SQL Race sessions.
        /// </summary>
        public void Dispose()
        {
            // Disposing a second time does nothing.
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            foreach (var session in Sessions)
            {
                session.Dispose();
            }
        }

        private void OnNewFastestLap(object sender, PRIDETIX.SqlRace.Domain.Collections.LapEventArgs e)
        {
            NewFastestLap?.Invoke(this, new NewFastestLapEventArgs(new SqlRaceLap(e.Lap, e.SessionKey, true)));
        }

        public event EventHandler<ZenteRix.Api.Data.Sessions.SessionDetailChangedEventArgs> SessionDetailChanged;

        private void OnSessionDetailChanged(object sender, ZenteRix.Api.Data.Sessions.SessionDetailChangedEventArgs e)
        {
            SessionDetailChanged?.Invoke(this, e);
        }

        private void OnSessionStateChanged(object sender, EventArgs e)
        {
            UpdateState(((SessionController)sender).Key);
        }

        /// <summary>
        /// Live while one of its sessions is live (a recorder's session while it records), else loaded; a change is
        /// announced with the session that caused it.
        /// </summary>
        private void UpdateState(SessionKey sessionKey)
        {
            var oldState = state;
            // Any session not in the Historical state makes the whole composite session live.
            state = Sessions.Any(s => s.State != SessionState.Historical) ? SessionState.RecordingLive : SessionState.Loaded;
            if (state != oldState)
            {
                StateChanged?.Invoke(this, new SessionStateChangedEventArgs(oldState, state, sessionKey));
            }
        }

        private void OnNewDataArrived(object sender, SessionEventArgs e)
        {
            var endTime = EndTime;
            // The exchange stores the new end and returns the old one in one step, so concurrent
            // arrivals with the same end time announce it only once.
            if (endTime == Interlocked.Exchange(ref lastEndTime, endTime))
            {
                return;
            }

            EndTimeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A session's parameters were added to (a configuration merged into it, such as a function's output) or
        /// removed from: the composite session's parameters are gathered again.
        /// </summary>
        private void OnSessionParametersChanged(object sender, SessionEventArgs e)
        {
            lock (sync)
            {
                parameters = BuildParameters();
            }

            ParametersChanged?.Invoke(this, EventArgs.Empty);
        }

        private List<IParameter> BuildParameters()
        {
            // Must be called with sync held. Sessions come in order, with transient parameters
            // last, and the first parameter of each identifier is kept. So the leading session's
            // parameter wins, and a transient parameter never hides a session parameter.
            return sessions.SelectMany(s => s.Session.Parameters.Select(p => (IParameter)new SqlRaceParameter(p, s.Session, Key)))
                .Concat(transientParameters)
                .GroupBy(p => p.Identifier).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Creates an empty entry for the session on first access, so reading through this adds a
        /// key.
        /// </summary>
        private static TValue Pending<TValue>(Dictionary<SessionKey, TValue> pending, SessionKey sessionKey)
            where TValue : new()
        {
            if (!pending.TryGetValue(sessionKey, out var value))
            {
                value = new TValue();
                pending[sessionKey] = value;
            }

            return value;
        }

        public void MoveToSessionStart()
        {
            SetPoint(StartTime);
        }

        public void MoveToSessionEnd()
        {
            SetPoint(EndTime);
        }

        public void SetTimeBaseToLapId(int lapId, SessionKey sessionKey)
        {
            var lap = GetLap(lapId, sessionKey);
            if (lap != null)
            {
                // An open lap runs to EndTime.
                ShowRange(lap.StartTime, lap.EndTime ?? EndTime);
            }
        }

        public void SetTimeBaseToLaps(int startLapId, SessionKey startLapSessionKey, int endLapId, SessionKey endLapSessionKey)
        {
            var startLap = GetLap(startLapId, startLapSessionKey);
            var endLap = GetLap(endLapId, endLapSessionKey);
            if (startLap != null && endLap != null)
            {
                // The laps may be given in either order; the range spans both.
                ShowRange(Math.Min(startLap.StartTime, endLap.StartTime), Math.Max(startLap.EndTime ?? EndTime, endLap.EndTime ?? EndTime));
            }
        }

        public void SetTimebaseToAllLaps()
        {
            ShowRange(StartTime, EndTime);
        }

        /// <summary>
        /// The significant laps (the first lap when none is); the whole session when there are no laps. An open last lap
        /// runs to the session's end.
        /// </summary>
        public void SetTimebaseToTimedLaps()
        {
            var laps = Laps;
            if (laps.Count == 0)
            {
                ShowRange(StartTime, EndTime);
                return;
            }

            var first = laps.FirstOrDefault(l => l.IsSignificantLap) ?? laps[0];
            var last = laps.LastOrDefault(l => l.IsSignificantLap) ?? laps[0];
            ShowRange(first.StartTime, last.EndTime ?? EndTime);
        }

        public void ZoomIn(ZenteRix.Api.Data.Panning.PanningState panningState)
        {
            Zoom(panningState, true);
        }

        public void ZoomOut(ZenteRix.Api.Data.Panning.PanningState panningState)
        {
            Zoom(panningState, false);
        }

        /// <summary>
        /// While live the end of the time base stays (the newest data stays in view), else its middle; the new time base
        /// keeps its length within the session.
        /// </summary>
        private void Zoom(ZenteRix.Api.Data.Panning.PanningState panningState, bool zoomIn)
        {
            // The end of the time base is kept only while panning is Live.
            var range = CalculateZoomTimebase(false, panningState == ZenteRix.Api.Data.Panning.PanningState.Live, zoomIn);
            SetTimebase(GetValidRange(range.Start, range.End, true), true);
        }

        /// <summary>
        /// The time base becomes the range and the point its middle (as the timeline's range selectors show it).
        /// </summary>
        private void ShowRange(long start, long end)
        {
            SetTimebase(start, end, true);
            // Example: a range of 1000 to 3000 puts the point at 2000.
            SetPoint(start + (end - start) / 2);
        }
    }
}
