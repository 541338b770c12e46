using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Timers;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// A set: the composite sessions loaded into it (the first one is primary and leads; the set passes on its
    /// time base, cursor, state and definitions changes), its number and colour (the system colours in turn by
    /// number), its alias, and its panner.
    /// </summary>
    public sealed class CompositeSessionContainerController : ICompositeSessionContainerController
    {
        /// <summary>
        /// How often (in nanoseconds) a playing panner moves the time bases on.
        /// </summary>
        private const long PannerIntervalNanoseconds = 40_000_000;
        private readonly List<ICompositeSessionController> compositeSessions = new List<ICompositeSessionController>();
        private readonly object pannerSync = new object();
        private readonly Stopwatch pannerClock = new Stopwatch();
        private readonly ITimer pannerTimer = new TimerFactory().Create(PannerIntervalNanoseconds, false);
        private PanningState pannerState = PanningState.NotPanning;
        private double pannerRate = 1;
        private string alias;
        private AtlasColor setColor;
        private bool isOnTimeline;

        public CompositeSessionContainerController(int setNumber)
        {
            SetNumber = setNumber;
            CompositeSessionContainerModel = new ZenteRix.Api.Model.CompositeSessionContainerModel { SetNumber = setNumber };
            InstanceIdentifier = new CompositeSessionContainerIdentifier(Guid.NewGuid());
            Key = CompositeSessionContainerKey.NewKey();
            setColor = AtlasColors.AtlasSystemColours[(setNumber - 1) % AtlasColors.AtlasSystemColours.Length];
            pannerTimer.Elapsed += OnPannerTimerElapsed;
        }

        public event EventHandler<ValueChangedEventArgs<AtlasColor>> SetColorChanged;

        public event EventHandler<PrimaryCompositeSessionChangedEventArgs> PrimaryCompositeSessionChanged;

        public event EventHandler<SessionStateChangedEventArgs> PrimaryCompositeSessionStateChanged;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionEnabledChanged;

        public event EventHandler<CompositeSessionAddedEventArgs> CompositeSessionAdded;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoved;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoving;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        public event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;

        public event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

        /// <summary>
        /// The parameters of one of the set's composite sessions changed.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> ParametersChanged;

        /// <summary>
        /// A composite session was loaded into the set (raised by the session service once it is added).
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        /// <summary>
        /// The event definitions of the primary composite session changed (another became primary, or its sessions changed).
        /// </summary>
        public event EventHandler<CompositeSessionContainerControllerEventArgs> EventDefinitionsChanged;

        /// <summary>
        /// The error definitions of the primary composite session changed.
        /// </summary>
        public event EventHandler<CompositeSessionContainerControllerEventArgs> ErrorDefinitionsChanged;

        /// <summary>
        /// Raised before a composite session of the set is unloaded.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        public event EventHandler PrimaryCompositeSessionReferencePointChanged;

        public event EventHandler PrimaryCompositeSessionReferenceCursorStateChanged;

        public CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        public CompositeSessionContainerKey Key { get; }

        public int SetNumber { get; }

        public ZenteRix.Api.Model.CompositeSessionContainerModel CompositeSessionContainerModel { get; }

        public string Alias
        {
            get => alias;
            set
            {
                if (alias == value)
                {
                    return;
                }

                var oldAlias = alias;
                alias = value;
                AliasChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldAlias, value));
            }
        }

        /// <summary>
        /// A set keeps the number it was made with, so this is not raised.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<int>> SetNumberChanged;

        public event EventHandler<ValueChangedEventArgs<string>> AliasChanged;

        /// <summary>
        /// The alias, else "Set n".
        /// </summary>
        public string DisplayName => string.IsNullOrEmpty(Alias) ? $"Set {SetNumber}" : Alias;

        public bool IsAssociatedToDisplays { get; set; }

        public AtlasColor SetColor
        {
            get => setColor;
            set
            {
                if (setColor == value)
                {
                    return;
                }

                var oldColor = setColor;
                setColor = value;
                SetColorChanged?.Invoke(this, new ValueChangedEventArgs<AtlasColor>(oldColor, value));
            }
        }

        public string SetFlag => SetNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public IReadOnlyList<ICompositeSessionController> CompositeSessions
        {
            get
            {
                lock (compositeSessions)
                {
                    return compositeSessions.ToList();
                }
            }
        }

        public ICompositeSessionController PrimaryCompositeSession =>
            CompositeSessions.FirstOrDefault(s => s.IsPrimary) ?? CompositeSessions.FirstOrDefault();

        /// <summary>
        /// The parameters of the set's sessions, each identifier once.
        /// </summary>
        public IReadOnlyList<IParameter> Parameters =>
            CompositeSessions.SelectMany(s => s.Parameters).GroupBy(p => p.Identifier).Select(g => g.First()).ToList();

        /// <summary>
        /// The set's colour while it holds sessions, else the default.
        /// </summary>
        public AtlasColor GetContainerIconColor(AtlasColor defaultColor)
        {
            return CompositeSessions.Count > 0 ? SetColor : defaultColor;
        }

        public bool InCompareMode => CompositeSessions.Any(s => s.SessionCompareMode != SessionCompareMode.None);

        public ICompositeSessionController GetCompositeSession(CompositeSessionKey compositeSessionKey)
        {
            return CompositeSessions.FirstOrDefault(s => s.Key == compositeSessionKey);
        }

        public IEnumerable<IParameterGroup> ParameterGroups =>
            CompositeSessions.SelectMany(s => s.ParameterGroups).GroupBy(g => g.Identifier).Select(g => g.First()).ToList();

        public IEnumerable<IParameterSet> GetParametersForGroup(string groupIdentifier)
        {
            return CompositeSessions.SelectMany(s => s.GetParametersForGroup(groupIdentifier))
                .GroupBy(p => p.Identifier).Select(g => g.First()).ToList();
        }

        public bool IsPrimaryCompositeSessionAvailable()
        {
            return PrimaryCompositeSession != null;
        }

        public void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled)
        {
            if (CompositeSessions.All(s => s.Key != compositeSessionKey))
            {
                throw new ArgumentException($"The set holds no session {compositeSessionKey}.", nameof(compositeSessionKey));
            }

            var compositeSession = (CompositeSessionController)GetCompositeSession(compositeSessionKey);
            if (compositeSession.Enabled == enabled)
            {
                return;
            }

            compositeSession.Enabled = enabled;
            CompositeSessionEnabledChanged?.Invoke(this, new CompositeSessionControllerEventArgs(this, compositeSession));
        }

        /// <summary>
        /// Adds a loaded composite session to the set; the first one becomes the primary composite session.
        /// </summary>
        public void Add(CompositeSessionController compositeSession)
        {
            var oldPrimary = PrimaryCompositeSession;
            lock (compositeSessions)
            {
                compositeSessions.Add(compositeSession);
            }

            compositeSession.Container = this;

            compositeSession.ParametersChanged += OnCompositeSessionParametersChanged;
            CompositeSessionAdded?.Invoke(this, new CompositeSessionAddedEventArgs(InstanceIdentifier, compositeSession.InstanceIdentifier, compositeSession.Key));
            if (oldPrimary == null)
            {
                compositeSession.IsPrimary = true;
                Follow(compositeSession);
                PrimaryCompositeSessionChanged?.Invoke(this, new PrimaryCompositeSessionChangedEventArgs(null, compositeSession));
                OnPrimaryDefinitionsChanged(compositeSession, EventArgs.Empty);
            }

            CompositeSessionOrderChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the composite session from the set and closes its sessions; the next one becomes primary.
        /// </summary>
        public bool Remove(CompositeSessionKey compositeSessionKey)
        {
            if (!(GetCompositeSession(compositeSessionKey) is CompositeSessionController compositeSession))
            {
                return false;
            }

            CompositeSessionUnloading?.Invoke(this, new CompositeSessionControllerEventArgs(this, compositeSession));
            var args = new CompositeSessionRemovedEventArgs(InstanceIdentifier, compositeSession.InstanceIdentifier, compositeSession.Key);
            CompositeSessionRemoving?.Invoke(this, args);
            lock (compositeSessions)
            {
                compositeSessions.Remove(compositeSession);
            }

            compositeSession.ParametersChanged -= OnCompositeSessionParametersChanged;
            CompositeSessionRemoved?.Invoke(this, args);
            if (compositeSession.IsPrimary)
            {
                compositeSession.IsPrimary = false;
                Unfollow(compositeSession);
                var newPrimary = CompositeSessions.FirstOrDefault() as CompositeSessionController;
                if (newPrimary != null)
                {
                    newPrimary.IsPrimary = true;
                    Follow(newPrimary);
                }

                PrimaryCompositeSessionChanged?.Invoke(this, new PrimaryCompositeSessionChangedEventArgs(compositeSession, newPrimary));
                OnPrimaryDefinitionsChanged(newPrimary, EventArgs.Empty);
            }

            compositeSession.Dispose();
            CompositeSessionUnloaded?.Invoke(this, args);
            return true;
        }

        /// <summary>
        /// Raises <see cref="CompositeSessionLoaded"/> for the composite session the set holds.
        /// </summary>
        public void NotifyCompositeSessionLoaded(CompositeSessionController compositeSession)
        {
            CompositeSessionLoaded?.Invoke(this, new CompositeSessionControllerEventArgs(this, compositeSession));
        }

        private void OnCompositeSessionParametersChanged(object sender, EventArgs e)
        {
            ParametersChanged?.Invoke(this, new CompositeSessionControllerEventArgs(this, (ICompositeSessionController)sender));
        }

        private void Follow(CompositeSessionController primary)
        {
            primary.TimebaseChanged += OnPrimaryTimebaseChanged;
            primary.PointChanged += OnPrimaryPointChanged;
            primary.StateChanged += OnPrimaryStateChanged;
            primary.ParametersChanged += OnPrimaryDefinitionsChanged;
            primary.ReferencePointChanged += OnPrimaryReferencePointChanged;
            primary.ReferenceCursorStateChanged += OnPrimaryReferenceCursorStateChanged;
        }

        private void Unfollow(CompositeSessionController primary)
        {
            primary.TimebaseChanged -= OnPrimaryTimebaseChanged;
            primary.PointChanged -= OnPrimaryPointChanged;
            primary.StateChanged -= OnPrimaryStateChanged;
            primary.ParametersChanged -= OnPrimaryDefinitionsChanged;
            primary.ReferencePointChanged -= OnPrimaryReferencePointChanged;
            primary.ReferenceCursorStateChanged -= OnPrimaryReferenceCursorStateChanged;
        }

        private void OnPrimaryDefinitionsChanged(object sender, EventArgs e)
        {
            EventDefinitionsChanged?.Invoke(this, new CompositeSessionContainerControllerEventArgs(this));
            ErrorDefinitionsChanged?.Invoke(this, new CompositeSessionContainerControllerEventArgs(this));
        }

        private void OnPrimaryTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            PrimaryCompositeSessionTimebaseChanged?.Invoke(this, e);
        }

        private void OnPrimaryPointChanged(object sender, PointChangedEventArgs e)
        {
            PrimaryCompositeSessionPointChanged?.Invoke(this, e);
        }

        private void OnPrimaryReferencePointChanged(object sender, EventArgs e)
        {
            PrimaryCompositeSessionReferencePointChanged?.Invoke(this, e);
        }

        private void OnPrimaryReferenceCursorStateChanged(object sender, EventArgs e)
        {
            PrimaryCompositeSessionReferenceCursorStateChanged?.Invoke(this, e);
        }

        private void OnPrimaryStateChanged(object sender, SessionStateChangedEventArgs e)
        {
            PrimaryCompositeSessionStateChanged?.Invoke(this, e);
        }

        public PanningState PannerState()
        {
            return pannerState;
        }

        public event EventHandler<ZenteRix.Api.Data.Panning.PannerStateChangedEventArgs> PannerStateChanged;

        public event EventHandler CompositeSessionOrderChanged;

        /// <summary>
        /// Plays at the current rate: each composite session's time base moves on by the time played times the rate
        /// (backwards for a negative rate) until the data ends.
        /// </summary>
        public void PlayPanner()
        {
            lock (pannerSync)
            {
                pannerState = pannerRate < 0 ? PanningState.Playing_Backwards : PanningState.Panning;
                pannerClock.Restart();
                pannerTimer.Enabled = true;
            }

            PannerStateChanged?.Invoke(this, new ZenteRix.Api.Data.Panning.PannerStateChangedEventArgs(pannerState));
        }

        public void PlayPanner(ZenteRix.Api.AxisMapping.IXAxisMappingInstance xAxisMappingInstance)
        {
            PlayPanner();
        }

        public void PlayPanner(double rate, ZenteRix.Api.AxisMapping.IXAxisMappingInstance xAxisMappingInstance)
        {
            pannerRate = rate;
            PlayPanner();
        }

        public double PannerRate()
        {
            return pannerRate;
        }

        /// <summary>
        /// Stops the panner where it is (the time played since its last move is moved first).
        /// </summary>
        public void PausePanner()
        {
            lock (pannerSync)
            {
                if (IsPannerPlaying)
                {
                    MovePanner(TakePannerStep());
                }

                pannerState = PanningState.Paused;
                pannerTimer.Enabled = false;
            }

            PannerStateChanged?.Invoke(this, new ZenteRix.Api.Data.Panning.PannerStateChangedEventArgs(pannerState));
        }

        private bool IsPannerPlaying => pannerState == PanningState.Panning || pannerState == PanningState.Playing_Backwards;

        /// <summary>
        /// A step of the playing panner; one step at a time (the time bases are moved under the panner's lock).
        /// </summary>
        private void OnPannerTimerElapsed(object sender, TimerEventArgs e)
        {
            bool moving;
            lock (pannerSync)
            {
                if (!IsPannerPlaying)
                {
                    return;
                }

                moving = MovePanner(TakePannerStep());
            }

            if (!moving)
            {
                PausePanner();
            }
        }

        /// <summary>
        /// The session time (ns) the panner played since its last step: the wall time times the rate.
        /// </summary>
        private long TakePannerStep()
        {
            var step = (long)(pannerClock.Elapsed.Ticks * 100 * pannerRate);
            pannerClock.Restart();
            return step;
        }

        /// <summary>
        /// Moves each composite session's time base on by the step within its data; a live session's time base keeps
        /// its length and ends at its newest data. False when none moves any more (all at the end of their data).
        /// </summary>
        private bool MovePanner(long step)
        {
            var moving = false;
            foreach (var compositeSession in CompositeSessions)
            {
                var timebase = compositeSession.Timebase;
                var live = compositeSession.State == SessionState.RecordingLive;
                var range = live
                    ? compositeSession.GetValidRange(compositeSession.EndTime - timebase.Length, compositeSession.EndTime, true)
                    : compositeSession.GetValidRange(timebase.Start + step, timebase.End + step, true);
                moving |= live || range.Start != timebase.Start;
                if (range.Start != timebase.Start || range.End != timebase.End)
                {
                    compositeSession.SetTimebase(range, true);
                }
            }

            return moving;
        }

        public bool IsOnTimeline => isOnTimeline;

        public event EventHandler<ValueChangedEventArgs<bool>> IsOnTimelineChanged;

        public bool IsPinnedOnTimeline { get; set; }

        public event EventHandler<SessionCompareModeArgs> CompositeSessionCompareModeChanged;

        public string GenerateSetDescription()
        {
            var compositeSessions = CompositeSessions;
            return compositeSessions.Count == 0
                ? DisplayName
                : $"{DisplayName}: {string.Join(", ", compositeSessions.Select(s => s.Identifier))}";
        }

        /// <summary>
        /// The composite session takes the mode and the lap it compares (the lap's number of the session with the key).
        /// </summary>
        public void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int lapId)
        {
            if (!(GetCompositeSession(compositeSessionKey) is CompositeSessionController compositeSession))
            {
                return;
            }

            compositeSession.SessionCompareMode = sessionCompareMode;
            compositeSession.CompareLapSessionKey = sessionKey;
            compositeSession.CompareLapId = lapId;
            compositeSession.CompareLapNumber = compositeSession.GetLap(lapId, sessionKey)?.Number ?? 0;
            CompositeSessionCompareModeChanged?.Invoke(this, new SessionCompareModeArgs(compositeSession.InstanceIdentifier));
        }

        /// <summary>
        /// Shows the set on the timeline or takes it off.
        /// </summary>
        internal void SetIsOnTimeline(bool value)
        {
            if (isOnTimeline == value)
            {
                return;
            }

            isOnTimeline = value;
            IsOnTimelineChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!value, value));
        }

        /// <summary>
        /// Makes the composite session of the set its primary one.
        /// </summary>
        internal void SetPrimary(CompositeSessionController newPrimary)
        {
            var oldPrimary = PrimaryCompositeSession as CompositeSessionController;
            if (ReferenceEquals(oldPrimary, newPrimary) || !CompositeSessions.Contains(newPrimary))
            {
                return;
            }

            if (oldPrimary != null)
            {
                oldPrimary.IsPrimary = false;
                Unfollow(oldPrimary);
            }

            newPrimary.IsPrimary = true;
            Follow(newPrimary);
            PrimaryCompositeSessionChanged?.Invoke(this, new PrimaryCompositeSessionChangedEventArgs(oldPrimary, newPrimary));
            OnPrimaryDefinitionsChanged(newPrimary, EventArgs.Empty);
        }
    }
}
