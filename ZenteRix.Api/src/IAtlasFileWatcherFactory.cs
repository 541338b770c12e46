using System;
using System.IO;

namespace ZenteRix.Api
{
    public interface IAtlasFileWatcherFactory
    {
        /// <summary>
        /// Watches the folder's files with the extension, calling the handler on each change; the watcher goes into
        /// <paramref name="watcher"/>. False when the folder cannot be watched.
        /// </summary>
        bool TryCreate(string folderPath, string extension, FileSystemEventHandler handler, ref IDisposable watcher);
    }
}
