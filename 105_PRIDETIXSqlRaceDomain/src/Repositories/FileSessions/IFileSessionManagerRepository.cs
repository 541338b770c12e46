/*
 * Connection-level watcher for session files. A directory is processed asynchronously, optionally
 * with its subfolders and associated sessions, and its processing can later be stopped. Single
 * files can be added or removed.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    internal interface IFileSessionManagerRepository : IDisposable, IConnectionSpecific
    {
        Task ProcessNewDirectory(string directoryPath, bool searchSubDirectories, bool processAssociated);
        void ProcessNewFile(string filePath);
        void StopDirectoryProcessing(string folder, bool removeSessionsInSubFolders);
        void RemoveSessionFile(string filePath);


    }
}
