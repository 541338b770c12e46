using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ILap = ZenteRix.Api.Data.ILap;
using SessionState = ZenteRix.Api.Data.Sessions.SessionState;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// What the summaries of stored sessions share: the details held, the state the browser set, the times and laps of
    /// the live session over the stored ones, and the alternates mark of the data source that read them.
    /// </summary>
    public abstract class SessionSummaryBase
    {
        private readonly Dictionary<string, object> properties;
        private SessionState? state;
        private long? liveStartTime;
        private long? liveEndTime;
        private IReadOnlyList<ILap> liveLaps;

        protected SessionSummaryBase(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public IReadOnlyDictionary<string, object> Properties => properties;

        public virtual void AddOrUpdateProperty(string name, object value, bool save)
        {
            properties[name] = value;
        }

        public virtual bool RemoveProperty(string name, bool save)
        {
            if (!properties.Remove(name))
            {
                return false;
            }

            SessionSummaryItemRemoved?.Invoke(this, name);
            return true;
        }

        /// <summary>
        /// The state the browser set, else the stored session's.
        /// </summary>
        public SessionState State
        {
            get => state ?? StoredState;
            set => state = value;
        }

        /// <summary>
        /// Set by the data source that read the summary when it holds other sessions with the same identifier.
        /// </summary>
        public bool HasAlternates { get; internal set; }

        public long StartTime => liveStartTime ?? StoredStartTime;

        public long EndTime => liveEndTime ?? StoredEndTime;

        public IReadOnlyList<ILap> Laps => liveLaps ?? StoredLaps;

        public event EventHandler SessionSummaryRefreshed;

        public event EventHandler<string> SessionSummaryItemRemoved;

        protected abstract SessionState StoredState { get; }

        protected abstract long StoredStartTime { get; }

        protected abstract long StoredEndTime { get; }

        protected abstract IReadOnlyList<ILap> StoredLaps { get; }

        public void AddOrUpdateTransientProperty(string name, object value)
        {
            AddOrUpdateProperty(name, value, false);
        }

        public void UpdateLiveSessionDetails(long startTime, long endTime, IReadOnlyList<ILap> laps)
        {
            liveStartTime = startTime;
            liveEndTime = endTime;
            liveLaps = laps;
            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises <see cref="SessionSummaryRefreshed"/>, so that its listeners read the summary again.
        /// </summary>
        public void InvokeRefresh()
        {
            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The properties of the summary read again replace the ones held; <see cref="SessionSummaryRefreshed"/> is raised.
        /// </summary>
        public void RefreshProperties(ISessionSummary sessionSummary)
        {
            properties.Clear();
            foreach (var property in sessionSummary.Properties)
            {
                properties[property.Key] = property.Value;
            }

            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }
    }
}
