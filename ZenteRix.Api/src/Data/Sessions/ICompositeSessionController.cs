using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A composite session of a set: one or more sessions shown as one, with its laps, parameters,
    /// time base, cursor point and compare settings.
    /// </summary>
    public interface ICompositeSessionController
    {
        event EventHandler<TimebaseChangedEventArgs> TimebaseChanged;

        event EventHandler<PointChangedEventArgs> PointChanged;

        CompositeSessionIdentifier InstanceIdentifier { get; }

        CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        CompositeSessionKey Key { get; }

        string Identifier { get; }

        IReadOnlyList<ISessionController> SessionControllers { get; }

        long StartTime { get; }

        long EndTime { get; }

        bool IsPrimary { get; }

        bool Enabled { get; }

        SessionState State { get; }

        CompositeSessionMode CompositeSessionMode { get; }

        SessionCompareMode SessionCompareMode { get; }

        bool AutoFitLaps { get; }

        double AutoFitLimit { get; }

        short CompareLapNumber { get; }

        ManualOffset ManualOffset { get; set; }

        SessionKey CompareLapSessionKey { get; }

        IEnumerable<ILap> Laps { get; }

        IReadOnlyList<IParameter> Parameters { get; }

        IDataRange Timebase { get; }

        long Point { get; }

        ILap GetLap(int lapNumber);

        /// <summary>
        /// The lap with the id in the session with the key.
        /// </summary>
        ILap GetLap(int lapId, SessionKey sessionKey);

        ILap GetFastestLap();

        IParameter GetParameterByIdentifier(string parameterIdentifier);

        /// <summary>
        /// The session's errors as synchronised so far.
        /// </summary>
        IImmutableList<ErrorData> Errors { get; }

        /// <summary>
        /// True while the errors are still being read.
        /// </summary>
        bool ErrorsSynchronizing { get; }

        event EventHandler ErrorsSynchronized;
    }
}
