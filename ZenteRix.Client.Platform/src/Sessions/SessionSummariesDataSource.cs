using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Filter;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// A source whose sessions are read as <see cref="SessionSummaryBase"/>s (through SQL Race, or from a data service):
    /// the summaries last read are kept and answer the look-ups (children, alternates, filter groups).
    /// </summary>
    public abstract class SessionSummariesDataSource
    {
        private readonly object summariesLock = new object();
        /// <summary>
        /// Replaced as a whole under the lock and never changed once stored, so a reader can
        /// enumerate the list it got without holding the lock.
        /// </summary>
        private List<ISessionSummary> summaries = new List<ISessionSummary>();
        private bool isChecked;
        private bool isEnabled = true;
        /// <summary>
        /// Stays Unloaded until the first read succeeds or fails.
        /// </summary>
        private DataSourceConnectionState state = DataSourceConnectionState.Unloaded;

        internal SessionSummariesDataSource()
        {
        }

        public Guid InstanceIdentifier { get; protected init; } = Guid.NewGuid();

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    // A bool changes only to its opposite, so the old value is !value; the event
                    // is raised only on a real change.
                    IsCheckedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!value, value));
                }
            }
        }

        public event EventHandler<ValueChangedEventArgs<bool>> IsCheckedChanged;

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    IsEnabledChanged?.Invoke(this, new ValueChangedEventArgs<bool>(!value, value));
                }
            }
        }

        public event EventHandler<ValueChangedEventArgs<bool>> IsEnabledChanged;

        public DataSourceConnectionState State => state;

        public event EventHandler StateChanged;

        /// <summary>
        /// Reads the sessions again and keeps them; the roots are those that are no other session's associate.
        /// </summary>
        public virtual async Task<IReadOnlyCollection<ISessionSummary>> GetRootSessionSummaries(ZenteRix.Api.Search.Expression expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress)
        {
            IReadOnlyCollection<ISessionSummary> read;
            try
            {
                // All sessions are read and the search expression is applied afterwards, so the
                // kept list holds non-matching sessions too and children and alternates can still
                // be found.
                read = await GetSessionSummariesAsync(null, cancellationToken, progress);
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                SetState(DataSourceConnectionState.Faulted);
                throw;
            }

            // Set only after a successful read, so a Faulted source becomes Connected again on its
            // next success.
            SetState(DataSourceConnectionState.Connected);
            return KeepRoots(read, expression);
        }

        public Task<IReadOnlyCollection<FilterGroup>> GetFilterGroups(CancellationToken cancellationToken)
        {
            // Built from the summaries last read; before the first read there are none, so no
            // groups come back.
            var itemInfos = ReadSummaries().Select(s =>
            {
                var itemInfo = new ItemInfo(s.Identifier);
                itemInfo.Attributes.AddRange(s.Properties.Select(p => new ItemInfoAttribute(p.Key, p.Value)));
                return itemInfo;
            });
            return Task.FromResult<IReadOnlyCollection<FilterGroup>>(new FilterCollection(itemInfos).Groups().ToList());
        }

        public virtual Task<IReadOnlyCollection<ISessionSummary>> GetChildrenOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            // Only summaries last read can be found, so an associate missing from them is left
            // out.
            var keys = sessionSummary.ExtendedAssociates.Select(a => a.SessionKey).ToHashSet();
            return Task.FromResult<IReadOnlyCollection<ISessionSummary>>(ReadSummaries().Where(s => keys.Contains(s.Key)).ToList());
        }

        public Task<IReadOnlyCollection<ISessionSummary>> GetAlternatesOf(ISessionSummary sessionSummary, CancellationToken cancellationToken)
        {
            // An alternate shares the identifier but has another key; the summary itself is never
            // among them.
            return Task.FromResult<IReadOnlyCollection<ISessionSummary>>(
                ReadSummaries().Where(s => s.Identifier == sessionSummary.Identifier && s.Key != sessionSummary.Key).ToList());
        }

        public ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            // Null when the key is not among the summaries last read.
            return ReadSummaries().FirstOrDefault(s => s.Key == sessionKey);
        }

        /// <summary>
        /// Reads the source's sessions (as <see cref="SessionSummaryBase"/>s) that match the expression, all when it is null.
        /// </summary>
        public abstract Task<IReadOnlyCollection<ISessionSummary>> GetSessionSummariesAsync(Expression<Func<ISessionSummary, bool>> expression,
            CancellationToken cancellationToken, IProgressSessionProcessingStatusUpdate progress);

        /// <summary>
        /// The summaries as last read.
        /// </summary>
        internal IReadOnlyList<ISessionSummary> Summaries => ReadSummaries();

        /// <summary>
        /// Marks the sessions that have alternates, keeps them and gives those that are no other session's associate and
        /// match the expression.
        /// </summary>
        protected IReadOnlyCollection<ISessionSummary> KeepRoots(IReadOnlyCollection<ISessionSummary> read, ZenteRix.Api.Search.Expression expression)
        {
            // Copied, so the kept list is not the caller's collection.
            var all = read.ToList();
            foreach (var summary in all)
            {
                ((SessionSummaryBase)summary).HasAlternates = all.Any(s => s != summary && s.Identifier == summary.Identifier && s.Key != summary.Key);
            }

            // Stored only after every summary is marked, so readers never see an unmarked one.
            lock (summariesLock)
            {
                summaries = all;
            }

            // A session that is an associate of any read session is no root; with a null
            // expression every root is returned.
            var associateKeys = all.SelectMany(s => s.ExtendedAssociates.Select(a => a.SessionKey)).ToHashSet();
            return all.Where(s => !associateKeys.Contains(s.Key) && (expression == null || expression.IsMatch(s))).ToList();
        }

        protected void SetState(DataSourceConnectionState newState)
        {
            // StateChanged is raised only on a real change, on the caller's thread.
            if (state != newState)
            {
                state = newState;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private List<ISessionSummary> ReadSummaries()
        {
            // The lock hands out the reference stored last.
            lock (summariesLock)
            {
                return summaries;
            }
        }
    }
}
