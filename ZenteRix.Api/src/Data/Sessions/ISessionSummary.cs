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
    }
}
