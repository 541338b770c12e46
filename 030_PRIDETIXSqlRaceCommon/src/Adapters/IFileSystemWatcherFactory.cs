/*
 * Contract for building file-system watchers with their created, changed, deleted and renamed
 * handlers, notify filters, subdirectory option and raising flag all supplied in one call. The two
 * methods take the same parameters and differ only in name, the second being named as the
 * throttled variant; both return the IFileSystemWatcherAdapter declared in the Services namespace.
 */
using PRIDETIX.SqlRace.Common.Services;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal interface IFileSystemWatcherFactory
    {
        IFileSystemWatcherAdapter CreateFileSystemWatcher(string path, EventHandler<FileSystemEventArgs> onCreated, EventHandler<FileSystemEventArgs> onChanged, EventHandler<FileSystemEventArgs> onDeleted, EventHandler<RenamedEventArgs> onRenamed, bool enableRaisingEvents, NotifyFilters notifyFilters, bool includeSubdirectories);
        IFileSystemWatcherAdapter CreateThrottledFileSystemWatcher(string path, EventHandler<FileSystemEventArgs> onCreated, EventHandler<FileSystemEventArgs> onChanged, EventHandler<FileSystemEventArgs> onDeleted, EventHandler<RenamedEventArgs> onRenamed, bool enableRaisingEvents, NotifyFilters notifyFilters, bool includeSubdirectories);
    }
}
