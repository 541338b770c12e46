using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// Each call makes a new source; nothing is shared between them or kept here.
    /// </summary>
    public sealed class TransientDataSourceFactory : ITransientDataSourceFactory
    {
        public ITransientFilesDataSource CreateTransientFileDataSource()
        {
            return new TransientFilesDataSource();
        }

        public ITransientFolderDataSource CreateTransientFolderDataSource(string folderPath)
        {
            return new TransientFolderDataSource(folderPath);
        }
    }
}
