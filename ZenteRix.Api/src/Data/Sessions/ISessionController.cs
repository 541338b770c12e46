using System;
using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Constants;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// One session of a composite session.
    /// </summary>
    public interface ISessionController
    {
        Guid InstanceIdentifier { get; }

        CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        SessionKey Key { get; }

        string Name { get; }

        long StartTime { get; }

        long EndTime { get; }

        SessionState State { get; }

        ISessionSummary SessionSummary { get; }

        /// <summary>
        /// The kind of session ("Session" for a recorded one).
        /// </summary>
        string SessionType { get; }

        IEnumerable<IMarker> Markers { get; }

        IEnumerable<IConstant> Constants { get; }
    }
}
