using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// A session (with its associates) is being loaded into a set.
    /// </summary>
    public sealed class SessionLoadingInProgress : SignalBase
    {
        public SessionLoadingInProgress(ISessionSummary sessionSummary, IEnumerable<ISessionSummary> associateSummaries,
            CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            IList<string> viewTypes, SessionLoadStrategy sessionLoadStrategy)
        {
            SessionSummary = sessionSummary;
            AssociateSummaries = associateSummaries;
            CompositeSessionIdentifier = compositeSessionIdentifier;
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            ViewTypes = viewTypes;
            SessionLoadStrategy = sessionLoadStrategy;
        }

        public ISessionSummary SessionSummary { get; }

        public IEnumerable<ISessionSummary> AssociateSummaries { get; }

        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        /// <summary>
        /// The display types to open for the session; null for none.
        /// </summary>
        public IList<string> ViewTypes { get; }

        public SessionLoadStrategy SessionLoadStrategy { get; }
    }
}
