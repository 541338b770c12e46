namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// Creates transient data sources: one for files, one for the folder at folderPath.
    /// </summary>
    public interface ITransientDataSourceFactory
    {
        ITransientFilesDataSource CreateTransientFileDataSource();

        ITransientFolderDataSource CreateTransientFolderDataSource(string folderPath);
    }
}
