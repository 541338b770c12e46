using System;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data.Workflows
{
    /// <summary>
    /// A request to load a session into a composite session of a set, queued on the session service.
    /// </summary>
    public interface ISessionLoadRequest
    {
        CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        ISessionSummary SessionSummary { get; }

        ISessionLoadRequestContext Context { get; }

        SessionLoadStrategy LoadStrategy { get; }

        Guid RequestGroupIdentifier { get; }

        /// <summary>
        /// The target set's sessions are unloaded before the session is loaded.
        /// </summary>
        bool ClearContainer { get; set; }
    }
}
