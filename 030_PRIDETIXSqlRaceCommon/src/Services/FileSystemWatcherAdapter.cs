/*
 * Wraps a System.IO.FileSystemWatcher behind IFileSystemWatcherAdapter so its settings and events
 * can be used through an interface. Each property passes straight through to the inner watcher.
 * The constructor hooks the watcher's four events to private handlers, which raise them again with
 * the adapter as sender. Disposal unhooks those handlers, then disposes the watcher, and does this
 * at most once.
 */
using System;
using System.IO;
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Common.Services
{
    internal class FileSystemWatcherAdapter : IFileSystemWatcherAdapter 
    {
        /// <summary>
        /// Created with the adapter and owned by it; Dispose releases it.
        /// </summary>
        private readonly FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
        private bool disposed;

        public FileSystemWatcherAdapter()
        {
            // The hooks are attached at construction, before any caller can set Path or
            // EnableRaisingEvents, so the adapter sees every event the watcher raises from then
            // on.
            SubscribeToEvents();
        }

        public event EventHandler<FileSystemEventArgs> Created;
        public event EventHandler<FileSystemEventArgs> Changed;
        public event EventHandler<RenamedEventArgs> Renamed;
        public event EventHandler<FileSystemEventArgs> Deleted;

        public string Filter
        {
            get
            {
                return fileSystemWatcher.Filter;
            }
            set
            {
                fileSystemWatcher.Filter = value;
            }
        }

        public string Path
        {
            get
            {
                return fileSystemWatcher.Path;
            }
            set
            {
                fileSystemWatcher.Path = value;
            }
        }

        public bool IncludeSubdirectories
        {
            get
            {
                return fileSystemWatcher.IncludeSubdirectories;
            }
            set
            {
                fileSystemWatcher.IncludeSubdirectories = value;
            }
        }

        /// <summary>
        /// The inner watcher raises nothing until this is true, so the adapter's subscribers also
        /// hear nothing before then.
        /// </summary>
        public bool EnableRaisingEvents
        {
            get
            {
                return fileSystemWatcher.EnableRaisingEvents;
            }
            set
            {
                fileSystemWatcher.EnableRaisingEvents = value;
            }
        }

        public NotifyFilters NotifyFilter
        {
            get
            {
                return fileSystemWatcher.NotifyFilter;
            }
            set
            {
                fileSystemWatcher.NotifyFilter = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set before cleanup, so a second call returns at once even if the first call
        /// threw partway through.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(disposed)
            {
                return;
            }

            disposed = true;

            if(disposing)
            {
                UnsubscribeFromEvents();
                fileSystemWatcher.SafeDispose();
            }
        }

        /// <summary>
        /// Raises the event again with the adapter as sender, so subscribers see the object they
        /// subscribed to. When nobody is subscribed, the watcher's event is dropped.
        /// </summary>
        private void HandleOnFileCreated(object sender, FileSystemEventArgs e)
        {
            if (Created != null)
            {
                Created(this, e);
            }
        }

        private void HandleOnFileChanged(object sender, FileSystemEventArgs e)
        {
            if (Changed != null)
            {
                Changed(this, e);
            }
        }

        private void HandleOnFileDeleted(object sender, FileSystemEventArgs fileSystemEventArgs)
        {
            if (Deleted != null)
            {
                Deleted(this, fileSystemEventArgs);
            }
        }

        private void HandleOnFileRenamed(object sender, RenamedEventArgs renamedEventArgs)
        {
            if (Renamed != null)
            {
                Renamed(this, renamedEventArgs);
            }
        }

        private void SubscribeToEvents()
        {
            fileSystemWatcher.Created += HandleOnFileCreated;
            fileSystemWatcher.Changed += HandleOnFileChanged;
            fileSystemWatcher.Renamed += HandleOnFileRenamed;
            fileSystemWatcher.Deleted += HandleOnFileDeleted;
        }

        /// <summary>
        /// Uses the same method references as SubscribeToEvents, which is what lets each removal
        /// undo the matching subscription.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            fileSystemWatcher.Created -= HandleOnFileCreated;
            fileSystemWatcher.Changed -= HandleOnFileChanged;
            fileSystemWatcher.Renamed -= HandleOnFileRenamed;
            fileSystemWatcher.Deleted -= HandleOnFileDeleted;
        }
    }
}
