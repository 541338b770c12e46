using System;
using System.Collections.Generic;
using System.Threading;
using PRIDETIX.SqlRace.Domain.Query;
using PRIDETIX.SqlRace.Domain.SessionProcessing;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Loads, indexes and summarises file-based sessions.
    /// </summary>
    public interface IFileSessionManager
    {
        /// <summary>
        /// Returns the summaries of already indexed sessions under path, read through
        /// connectionString.
        /// </summary>
        IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories);

        /// <summary>
        /// Filtered, sorted and paged variant. Null pageNumber or pageSize means no paging value is
        /// given.
        /// </summary>
        IEnumerable<ISessionSummary> GetIndexedFileSessionFolder(string connectionString, string path, bool includeSubdirectories, IFilter filter, IEnumerable<SortCriterion> sortCriteria, int? pageNumber, int? pageSize);

        /// <summary>
        /// Indexes all the file session and passes associated files if specified.
        /// By default this should not need to be run, as this is covered by FileSystemManger.actionOnFileFound.
        /// But this may be used to re-index a file session associated set.
        /// </summary>
        /// <param name="fileSessionFullPaths">The file sessions full paths.</param>
        /// <param name="connectionString">The database connection string to save to.</param>
        /// <param name="processAssociated">True to include sessions defined as associated to the file session.</param>
        IEnumerable<ISessionSummary> IndexFileSessions(List<string> fileSessionFullPaths, string connectionString, bool processAssociated);

        /// <summary>
        /// True when filePath has an extension handled by a session loader.
        /// </summary>
        bool IsSessionFile(string filePath);

        /// <summary>
        /// Like IsSessionFile, but also accepts extensions of files that belong to an associated
        /// file type.
        /// </summary>
        bool IsSessionFileOrDependent(string filePath);

        /// <summary>
        /// The primary file session to load.
        /// This must be able to be serialized in the ISessionSummaryStore.
        /// </summary>
        /// <param name="fileSession">The full path to the file session.</param>
        /// <param name="associatesToLoad">The associates to load on this file session, otherwise null.</param>
        IClientSession Load(string fileSession, IList<string> associatesToLoad = null);

        /// <summary>
        /// Generates the session summaries from the list of file session paths supplied.
        /// Error are logged for every file that can't be processed.
        /// Supports file stored at the node after ISessionSummaryStore.GetSaveLocation, if the the session is indexed.
        /// </summary>
        /// <param name="files">The files to retrieve the session summaries.</param>
        /// <param name="token">Allows command cancellation.</param>
        /// <param name="progress">Report progress to the caller.</param>
        IEnumerable<ISessionSummary> LoadSessionSummariesForFiles(IList<string> files, CancellationToken token, IProgress<SessionProcessingStatusUpdate> progress);

        /// <summary>
        /// Gets the sessions in the supplied path. Error are logged for every file that can't be processed.
        /// Supports file stored at the node after ISessionSummaryStore.GetSaveLocation, if the the session is indexed.
        /// </summary>
        /// <param name="folderPath">The file session folder path to index.</param>
        /// <param name="includeSubdirectories">True to include sub directories.</param>
        /// <param name="token">Allows command cancellation.</param>
        /// <param name="progress">Report progress to the caller.</param>
        IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string folderPath, bool includeSubdirectories, CancellationToken token, IProgress<SessionProcessingStatusUpdate> progress);

        /// <summary>
        /// Filtered, sorted and paged variant of the path load, with cancellation and progress
        /// reporting.
        /// </summary>
        IEnumerable<ISessionSummary> LoadSessionSummariesForPath(string folderPath, bool includeSubdirectories, IFilter filter, IEnumerable<SortCriterion> sortCriteria, int? pageNumber, int? pageSize, CancellationToken token, IProgress<SessionProcessingStatusUpdate> progress);

        /// <summary>
        /// Fills the session metadata by loading the full session. Returns whether this succeeded.
        /// </summary>
        bool PopulateMetadataFromFullLoad(Session session);

        /// <summary>
        /// Saves the file sessions details if there is a ISessionSummaryStore at the file session location.
        /// </summary>
        /// <param name="fileSessionFullPath">The file session full path.</param>
        /// <param name="connectionString">The database connection string to save to.</param>
        /// <param name="processAssociated">True to process associated file sessions.</param>
        void ProcessFileSessionConfiguration(string fileSessionFullPath, string connectionString, bool processAssociated);
    }
}
