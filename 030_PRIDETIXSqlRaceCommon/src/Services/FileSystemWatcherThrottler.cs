/*
 * Wraps another IFileSystemWatcherAdapter and hands its file events to a GroupedParallelSubject,
 * so they are raised again on worker threads instead of the watcher's own thread. Events are
 * grouped by full path into five lanes. Events for one path keep their order, while different
 * paths can be handled in parallel. Settings pass straight through to the wrapped adapter. This
 * object takes ownership of that adapter and disposes it together with the pipeline.
 */
using System;
using System.IO;
using PRIDETIX.SqlRace.Common.Threading;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Disposables;


namespace PRIDETIX.SqlRace.Common.Services
{
    internal sealed class FileSystemWatcherThrottler : IFileSystemWatcherAdapter 
    {
        private const int DegreeOfParallelisation = 5;
        private readonly IFileSystemWatcherAdapter fileSystemWatcher;
        private readonly CompositeDisposable disposer = new CompositeDisposable();
        /// <summary>
        /// The key is the full path, so all events for one file go to the same lane; two different
        /// paths may still share a lane, because the lane is the hash modulo 5.
        /// </summary>
        private readonly GroupedParallelSubject<FileSystemEventArgs> pipeline = new GroupedParallelSubject<FileSystemEventArgs>(DegreeOfParallelisation, args => args.FullPath);
        
        public FileSystemWatcherThrottler(IFileSystemWatcherAdapter fileSystemWatcher)
        {
            this.fileSystemWatcher = fileSystemWatcher;

            // Disposing the composite later disposes the pipeline, the wrapped adapter and the
            // pipeline subscription together. The subscription is made before the handlers are
            // attached, so no forwarded event reaches a pipeline that has no observer.
            disposer.Add(pipeline);
            disposer.Add(this.fileSystemWatcher);
            disposer.Add(pipeline.Subscribe(ProcessFileEvent));

            this.fileSystemWatcher.Changed += PassEventForward;
            this.fileSystemWatcher.Created += PassEventForward;
            this.fileSystemWatcher.Deleted += PassEventForward;
            // RenamedEventArgs derives from FileSystemEventArgs, so one handler serves all four
            // events.
            this.fileSystemWatcher.Renamed += PassEventForward;
        }


        public event EventHandler<FileSystemEventArgs> Changed;
        public event EventHandler<FileSystemEventArgs> Created;
        public event EventHandler<FileSystemEventArgs> Deleted;
        public event EventHandler<RenamedEventArgs> Renamed;
        
        public bool EnableRaisingEvents
        {
            get
            {                return fileSystemWatcher.EnableRaisingEvents;
            }
            set
            {
                fileSystemWatcher.EnableRaisingEvents = value;
            }
        }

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

        public void Dispose()
        {
            // The handlers are detached first, so no new event enters the pipeline while it and
            // the wrapped adapter are being disposed.
            fileSystemWatcher.Changed -= PassEventForward;
            fileSystemWatcher.Created -= PassEventForward;
            fileSystemWatcher.Deleted -= PassEventForward;
            fileSystemWatcher.Renamed -= PassEventForward;

            disposer.Dispose();
        }

        private void PassEventForward(object sender, FileSystemEventArgs args)
        {
            pipeline.OnNext(args);
        }

        /// <summary>
        /// Runs on a lane thread and picks the public event that matches ChangeType, passing the
        /// wrapped adapter as sender. An exception from a subscriber is logged here instead of
        /// escaping into the pipeline.
        /// </summary>
        private void ProcessFileEvent(FileSystemEventArgs args)
        {
            try
            {
                switch (args.ChangeType)
                {
                    case WatcherChangeTypes.Changed:
                        Changed?.Invoke(this.fileSystemWatcher, args);
                        break;
                    case WatcherChangeTypes.Created:
                        Created?.Invoke(this.fileSystemWatcher, args);
                        break;
                    case WatcherChangeTypes.Deleted:
                        Deleted?.Invoke(this.fileSystemWatcher, args);
                        break; 
                    case WatcherChangeTypes.Renamed:
                        // Args whose ChangeType is Renamed are cast back to RenamedEventArgs; if
                        // they are of another type the cast throws and the catch below logs it.
                        Renamed?.Invoke(this.fileSystemWatcher, (RenamedEventArgs)args);
                        break;
                    case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:
                        //no action
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error while processing file system event for " + args?.FullPath);
            }
        }
    }
}
