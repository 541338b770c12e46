/*
 * Builds file system watchers from one set of arguments, either as a plain adapter or as the same
 * adapter wrapped in FileSystemWatcherThrottler. Both paths go through one setup routine, which
 * sets the path, filters and flags on the returned object and subscribes only the handlers that
 * are supplied. Callers get a configured watcher from a single call.
 */
using System;
using System.IO;
using PRIDETIX.SqlRace.Common.Services;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal class FileSystemWatcherFactory : IFileSystemWatcherFactory
    {
        public IFileSystemWatcherAdapter CreateFileSystemWatcher(
            string path,
            EventHandler<FileSystemEventArgs> onCreated,
            EventHandler<FileSystemEventArgs> onChanged,
            EventHandler<FileSystemEventArgs> onDeleted,
            EventHandler<RenamedEventArgs> onRenamed,
            bool enableRaisingEvents,
            NotifyFilters notifyFilters,
            bool includeSubdirectories)
        {
            var watcher = new FileSystemWatcherAdapter();
            SetupFileSystemWatcherAdapter(
                watcher,
                path,
                onCreated,
                onChanged,
                onDeleted,
                onRenamed,
                enableRaisingEvents,
                notifyFilters,
                includeSubdirectories);
            return watcher;
        }

        public IFileSystemWatcherAdapter CreateThrottledFileSystemWatcher(
            string path,
            EventHandler<FileSystemEventArgs> onCreated,
            EventHandler<FileSystemEventArgs> onChanged,
            EventHandler<FileSystemEventArgs> onDeleted,
            EventHandler<RenamedEventArgs> onRenamed,
            bool enableRaisingEvents,
            NotifyFilters notifyFilters,
            bool includeSubdirectories)
        {
            // Setup is applied to the wrapper, not the inner adapter, so the settings and handlers
            // go through the throttler.
            var watcher = new FileSystemWatcherThrottler(new FileSystemWatcherAdapter());
            SetupFileSystemWatcherAdapter(
                watcher,
                path,
                onCreated,
                onChanged,
                onDeleted,
                onRenamed,
                enableRaisingEvents,
                notifyFilters,
                includeSubdirectories);
            return watcher;
        }

        /// <summary>
        /// Works on the interface, so both kinds of watcher are configured the same way.
        /// </summary>
        private static void SetupFileSystemWatcherAdapter(
            IFileSystemWatcherAdapter adapter,
            string path,
            EventHandler<FileSystemEventArgs> onCreated,
            EventHandler<FileSystemEventArgs> onChanged,
            EventHandler<FileSystemEventArgs> onDeleted,
            EventHandler<RenamedEventArgs> onRenamed,
            bool enableRaisingEvents,
            NotifyFilters notifyFilters,
            bool includeSubdirectories)
        {
            // The path is trimmed of surrounding whitespace; a null path throws here.
            adapter.Path = path.Trim();
            adapter.NotifyFilter = notifyFilters;
            adapter.EnableRaisingEvents = enableRaisingEvents;
            adapter.IncludeSubdirectories = includeSubdirectories;

            // Null handlers are skipped, so callers can pass null for events they don't need.
            if (onCreated != null)
            {
                adapter.Created += onCreated;
            }

            if (onChanged != null)
            {
                adapter.Changed += onChanged;
            }

            if (onDeleted != null)
            {
                adapter.Deleted += onDeleted;
            }

            if (onRenamed != null)
            {
                adapter.Renamed += onRenamed;
            }
        }
    }
}
