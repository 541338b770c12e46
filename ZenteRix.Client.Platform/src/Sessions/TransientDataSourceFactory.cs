using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Client.Platform.Sessions
{
    public sealed class TransientDataSourceFactory : ITransientDataSourceFactory
    {
        public ITransientFilesDataSource CreateTransientFileDataSource()
        {
            return new TransientFilesDataSource();
        }
    }
}
