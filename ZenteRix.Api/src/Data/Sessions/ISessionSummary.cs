using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// What a data source tells about a stored session before it is loaded.
    /// </summary>
    public interface ISessionSummary
    {
        /// <summary>
        /// The kind of session ("FileSession" for a session file; a database session otherwise).
        /// </summary>
        string SessionType { get; }

        string FileSessionPath { get; }

        string ConnectionString { get; }

        string VersionUsedToRecord { get; }

        IEnumerable<IExtendedAssociateDetail> ExtendedAssociates { get; }

        /// <summary>
        /// The keys of the session's associated sessions.
        /// </summary>
        IEnumerable<SessionKey> AssociateKeys { get; }

        /// <summary>
        /// The session's details (name/value), such as "VersionString".
        /// </summary>
        IReadOnlyDictionary<string, object> Properties { get; }

        /// <summary>
        /// Sets a detail of the session; with <paramref name="save"/> it is written to the session's store.
        /// </summary>
        void AddOrUpdateProperty(string name, object value, bool save);

        SessionKey Key { get; }

        /// <summary>
        /// Removes the named property; with save, from the stored session too. False when there is none.
        /// </summary>
        bool RemoveProperty(string name, bool save);

        string Identifier { get; }

        /// <summary>
        /// The session's version within its group of associates; null when it has none.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// The group of associates the session belongs to; null when it has none.
        /// </summary>
        string Group { get; }

        bool HasAssociates { get; }

        /// <summary>
        /// Whether its data source holds other sessions with the same identifier.
        /// </summary>
        bool HasAlternates { get; }

        /// <summary>
        /// The session's state; the browser may set the state it has found (for example deleted).
        /// </summary>
        SessionState State { get; set; }

        long StartTime { get; }

        long EndTime { get; }

        DateTime TimeOfRecording { get; }

        IReadOnlyList<ILap> Laps { get; }

        /// <summary>
        /// The summary's times or laps were brought up to date.
        /// </summary>
        event EventHandler SessionSummaryRefreshed;

        /// <summary>
        /// A detail (of the name given) was removed.
        /// </summary>
        event EventHandler<string> SessionSummaryItemRemoved;

        /// <summary>
        /// Sets a detail that is shown with the session but never stored.
        /// </summary>
        void AddOrUpdateTransientProperty(string name, object value);

        /// <summary>
        /// Takes the times and laps of the live session the summary is of.
        /// </summary>
        void UpdateLiveSessionDetails(long startTime, long endTime, IReadOnlyList<ILap> laps);

        /// <summary>
        /// Takes the properties of the other summary (of the same session, read again) in place of its own.
        /// </summary>
        void RefreshProperties(ISessionSummary sessionSummary);

        /// <summary>
        /// Tells the summary's listeners to read it again (raises <see cref="SessionSummaryRefreshed"/>).
        /// </summary>
        void InvokeRefresh();
    }
}
