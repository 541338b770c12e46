namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A data source over the session files of a folder.
    /// </summary>
    public interface IFolderDataSource : IDataSource
    {
        /// <summary>
        /// Whether the associates of the folder's sessions are read (and shown under them).
        /// </summary>
        bool ProcessAssociates { get; }

        /// <summary>
        /// Whether the folder is the indexed folder or one below it.
        /// </summary>
        bool FolderBelongsToThisDataSource(string folderPath);
    }
}
