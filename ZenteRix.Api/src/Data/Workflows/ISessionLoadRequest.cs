using System;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Data.Workflows
{
    /// <summary>
    /// A request to load a session into a composite session of a set, queued on the session service.
    /// </summary>
    public interface ISessionLoadRequest
    {
        CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        ISessionSummary SessionSummary { get; }

        /// <summary>
        /// The key of the session to load (Empty when the request names no summary).
        /// </summary>
        SessionKey SessionKey { get; }

        ISessionLoadRequestContext Context { get; }

        SessionLoadStrategy LoadStrategy { get; }

        /// <summary>
        /// The batch the load belongs to (the loads one choice or drop queued together); Empty for a load of its own.
        /// </summary>
        Guid AppendBatchIdentifier { get; }

        /// <summary>
        /// The recorder mapping the session is loaded for; null for none.
        /// </summary>
        IRecorderMappingInfo RecorderMappingInfo { get; }

        /// <summary>
        /// The target set's sessions are unloaded before the session is loaded.
        /// </summary>
        bool ClearContainer { get; set; }
    }
}
