using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZenteRix.Api.Core.Sessions;
using SELNEVO.Core;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Loads the sessions that the session browser chose into a set, and removes them.
    /// </summary>
    public interface ISessionBrowserController
    {
        /// <summary>
        /// Loads a session of a session file, with the associates of the files given, into the set (into the composite
        /// session given, else a new one). The batch groups the loads of one drop.
        /// </summary>
        void LoadFileSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary, string filePath, IEnumerable<string> associateFilePaths,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel);

        /// <summary>
        /// Loads a database session with the associates given (their keys and connections).
        /// </summary>
        void LoadDatabaseSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, ISessionSummary sessionSummary,
            IEnumerable<(SessionKey SessionKey, string ConnectionString)> associates, SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel);

        /// <summary>
        /// Loads a session of a data service with the associates of the identities given.
        /// </summary>
        void LoadServiceSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            Guid appendBatchIdentifier, IList<string> viewTypes, IServiceSessionSummary sessionSummary, IEnumerable<string> associateIdentities,
            SessionLoadStrategy loadStrategy, RecorderMappingModel recorderMappingModel);

        /// <summary>
        /// Unloads the composite session from its set.
        /// </summary>
        void Remove(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionContainerKey compositeSessionContainerKey,
            CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionKey compositeSessionKey);

        /// <summary>
        /// Unloads one session from its composite session.
        /// </summary>
        void RemoveSession(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            SessionIdentifier sessionIdentifier);

        /// <summary>
        /// Reads the session files of the indexed folders that hold the folder again, so that the sessions they keep are
        /// those of the files as they are now.
        /// </summary>
        Task ReindexFolder(string folderPath, CancellationToken cancellationToken);
    }
}
