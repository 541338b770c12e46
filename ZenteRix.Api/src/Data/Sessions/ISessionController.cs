using System;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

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
    }
}
