/*
 * Loads session files from disk. It computes session keys for files, creates an ISessionLoader per
 * file, reads session summaries and epochs for one or many files, and reports the extensions it
 * handles. Bulk loads take a cancellation token and report SessionProcessingStatusUpdate progress.
 * Three events tell subscribers when a file is loaded and when its configuration is available and
 * loaded. UnloadSession releases a loaded file.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.SessionProcessing;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal interface IFileSessionLoader : IDisposable
    {
        SessionKey ComputeKey(string file);

        /// <summary>
        /// Unlike ComputeKey, which takes only the file, the legacy key also takes the session's
        /// start and end times.
        /// </summary>
        SessionKey ComputeLegacyKey(string file, ulong startTime, ulong endTime);

        ISessionLoader GetSessionLoader(string filePath, bool detailsOnly);

        IEnumerable<string> GetAvailableExtensions();

        IEnumerable<string> GetAllAvailableExtensions();

        DateTime? GetEpochForSessionFile(string path);

        bool IsAssociateSession(string fileSessionPath);

        KeyValuePair<SessionKey, string> LoadGuidForFile(string filePath);

        IDictionary<SessionKey, string> LoadGuidsForFiles(IEnumerable<string> files,
                                                                 CancellationToken token,
                                                                 IProgress<SessionProcessingStatusUpdate> progress);

        FileSessionSummary LoadSessionSummariesForFile(string path, bool detailsOnly);

        IEnumerable<FileSessionSummary> LoadSessionSummariesForFiles(IEnumerable<string> paths, bool detailsOnly,
                                                                     CancellationToken cancellationToken, IProgress<SessionProcessingStatusUpdate> progress);

        FileSessionSummary LoadSessionSummaryForFile(string path, bool detailsOnly);

        void UnloadSession(string fileSessionPath);

        IEnumerable<string> GetDependentFileExtensions();

        /// <summary>
        /// Events
        /// </summary>
        event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;

        event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;

        event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;
    }
}
