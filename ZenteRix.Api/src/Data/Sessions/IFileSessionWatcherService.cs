using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The folders of session files that the user indexed: each is a folder data source, kept in the settings and
    /// watched, so that a change of its files is announced.
    /// </summary>
    public interface IFileSessionWatcherService
    {
        /// <summary>
        /// The data sources of the indexed folders, as the last <see cref="Refresh"/> read them.
        /// </summary>
        IReadOnlyCollection<IFolderDataSource> FolderConnections { get; }

        event EventHandler FolderAdded;

        event EventHandler FolderRemoved;

        /// <summary>
        /// A file of an indexed folder was added, changed, renamed or deleted, or a folder was renamed.
        /// </summary>
        event EventHandler FolderUpdated;

        /// <summary>
        /// Reads the indexed folders from the settings again.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Indexes the folder under the name (the folder's name when none is given).
        /// </summary>
        void WatchFolder(string folderPath, string name, bool processAssociates);

        /// <summary>
        /// Gives the indexed folder another name.
        /// </summary>
        void RenameFolder(IFolderDataSource folderDataSource, string name);

        /// <summary>
        /// Stops indexing the folder.
        /// </summary>
        void UnwatchFolder(IFolderDataSource folderDataSource);
    }
}
