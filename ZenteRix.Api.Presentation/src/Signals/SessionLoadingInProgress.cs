using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// A session (with its associates) is being loaded into a set.
    /// </summary>
    public sealed class SessionLoadingInProgress : SignalBase
    {
        public SessionLoadingInProgress(ISessionSummary sessionSummary, IEnumerable<ISessionSummary> associateSessionSummaries,
            CompositeSessionIdentifier sessionIdentifier, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            RecorderMappingModel recorderMappingModel, SessionLoadStrategy loadStrategy)
        {
            SessionSummary = sessionSummary;
            AssociateSessionSummaries = associateSessionSummaries;
            SessionIdentifier = sessionIdentifier;
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            RecorderMappingModel = recorderMappingModel;
            LoadStrategy = loadStrategy;
        }

        public ISessionSummary SessionSummary { get; }

        public IEnumerable<ISessionSummary> AssociateSessionSummaries { get; }

        /// <summary>
        /// The composite session the session is loaded into (Empty: a new one).
        /// </summary>
        public CompositeSessionIdentifier SessionIdentifier { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        /// <summary>
        /// The recorder mapping the session is loaded for; null for none.
        /// </summary>
        public RecorderMappingModel RecorderMappingModel { get; }

        public SessionLoadStrategy LoadStrategy { get; }
    }
}
