using System;
using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Constants;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Utilities;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;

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

        /// <summary>
        /// The session's state changed (for example a live session closed).
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        /// A detail of the session was set.
        /// </summary>
        event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;

        ISessionSummary SessionSummary { get; }

        /// <summary>
        /// The keys of the associated sessions loaded with this session.
        /// </summary>
        IReadOnlyCollection<SELNEVO.Core.SessionKey> LoadedAssociates { get; }

        /// <summary>
        /// The session as the workbook keeps it (its key and the controller's instance identifier).
        /// </summary>
        SessionModel SessionModel { get; }

        /// <summary>
        /// The session's parameter with the identifier (no composite session key set); null when the session has none.
        /// </summary>
        IParameter GetParameter(string identifier);

        /// <summary>
        /// The kind of session ("Session" for a recorded one).
        /// </summary>
        string SessionType { get; }

        IEnumerable<IMarker> Markers { get; }

        IEnumerable<IConstant> Constants { get; }

        /// <summary>
        /// The CAN message of the bus at or after the time (<see cref="SampleDirection.Next"/>), or at or before it.
        /// </summary>
        IEnumerable<ICanInstance> GetCanDataSamples(ushort busId, long time, SampleDirection direction);
    }
}
