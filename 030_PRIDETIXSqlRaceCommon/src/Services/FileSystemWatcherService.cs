/*
 * Public disposable wrapper contract mirroring FileSystemWatcher's events and settings, plus a
 * provider service that hands out new watchers.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;

namespace PRIDETIX.SqlRace.Common.Services
{
    public interface IFileSystemWatcherAdapter : IDisposable
    {
        event EventHandler<FileSystemEventArgs> Changed;
        event EventHandler<FileSystemEventArgs> Created;
        event EventHandler<FileSystemEventArgs> Deleted;
        event EventHandler<RenamedEventArgs> Renamed;
        bool EnableRaisingEvents { get; set; }
        string Filter { get; set; }
        bool IncludeSubdirectories { get; set; }
        NotifyFilters NotifyFilter { get; set; }
        string Path { get; set; }
    }

    /// <summary>
    /// InheritedExport makes every implementing class a MEF export of this interface, so
    /// implementations are picked up by composition without their own Export attribute.
    /// </summary>
    [InheritedExport]
    public interface IFileSystemWatcherProviderService
    {
        IFileSystemWatcherAdapter GetNewFileSystemWatcher();
    }
}
