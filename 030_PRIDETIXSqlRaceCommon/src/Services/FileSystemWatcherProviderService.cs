/*
 * Hands out a new FileSystemWatcherAdapter on every call; the caller owns and disposes it.
 */
namespace PRIDETIX.SqlRace.Common.Services
{
    internal class FileSystemWatcherProviderService : IFileSystemWatcherProviderService
    {
        public IFileSystemWatcherAdapter GetNewFileSystemWatcher()
        {
            return new FileSystemWatcherAdapter();
        }
    }
}
