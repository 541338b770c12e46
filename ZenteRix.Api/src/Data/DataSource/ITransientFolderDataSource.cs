namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A data source over the session files of a folder the user browses to (not indexed).
    /// </summary>
    public interface ITransientFolderDataSource : IDataSource
    {
        /// <summary>
        /// How many session files the folder holds; null when the folder is not there.
        /// </summary>
        int? GetNumberOfFiles();
    }
}
