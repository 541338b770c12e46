using PRIDETIX.SqlRace.Common.Adapters;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    internal interface ISessionFileAdapter : IFileAdapter
    {
        /// <summary>
        /// Compute the Session Key from the passed values.<br />
        /// If call on the SessionFileLoader or SessionManagerRepository: UsesLocalSessionManager and GroupMapping is used.<br />
        /// If call on the SessionFileImportWorker: SessionGroup is used.
        /// </summary>
        Guid ComputeKey(string sessionFilePath, IEnumerable<string> extensionsInGroup);

        /// <summary>
        /// Alternative key form that also depends on start and end time. The same inputs must give
        /// the same key, so a file keeps its identity.
        /// </summary>
        Guid ComputeLegacyKey(string sessionFilePath, ulong startTime, ulong endTime);
    }
}
