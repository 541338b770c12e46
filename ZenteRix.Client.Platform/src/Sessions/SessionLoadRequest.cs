using System;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// A load request is fixed once built; only ClearContainer can still be changed afterwards.
    /// </summary>
    public sealed class SessionLoadRequest : ISessionLoadRequest
    {
        public SessionLoadRequest(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            ISessionSummary sessionSummary, ISessionLoadRequestContext context, SessionLoadStrategy loadStrategy, Guid appendBatchIdentifier,
            IRecorderMappingInfo recorderMappingInfo = null)
        {
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionIdentifier;
            SessionSummary = sessionSummary;
            Context = context;
            LoadStrategy = loadStrategy;
            // Kept as given; requests from the factory that name no group carry Guid.Empty here.
            AppendBatchIdentifier = appendBatchIdentifier;
            RecorderMappingInfo = recorderMappingInfo;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public ISessionSummary SessionSummary { get; }

        /// <summary>
        /// Derived on each read from the summary; a request without a summary gives
        /// SessionKey.Empty rather than throwing.
        /// </summary>
        public SessionKey SessionKey => SessionSummary?.Key ?? SessionKey.Empty;

        public ISessionLoadRequestContext Context { get; }

        public SessionLoadStrategy LoadStrategy { get; }

        public Guid AppendBatchIdentifier { get; }

        public IRecorderMappingInfo RecorderMappingInfo { get; }

        /// <summary>
        /// False unless a caller sets it.
        /// </summary>
        public bool ClearContainer { get; set; }
    }
}
