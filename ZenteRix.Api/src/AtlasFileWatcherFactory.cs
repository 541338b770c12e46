using System;
using System.IO;

namespace ZenteRix.Api
{
    public sealed class AtlasFileWatcherFactory : IAtlasFileWatcherFactory
    {
        public bool TryCreate(string folderPath, string extension, FileSystemEventHandler handler, ref IDisposable watcher)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return false;
            }

            var fileWatcher = new FileSystemWatcher(folderPath, "*" + extension);
            fileWatcher.Created += handler;
            fileWatcher.Changed += handler;
            fileWatcher.Deleted += handler;
            fileWatcher.Renamed += (sender, e) => handler(sender, e);
            fileWatcher.EnableRaisingEvents = true;
            watcher = fileWatcher;
            return true;
        }
    }
}
