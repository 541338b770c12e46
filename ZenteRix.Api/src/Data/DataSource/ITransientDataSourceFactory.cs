namespace ZenteRix.Api.Data.DataSource
{
    public interface ITransientDataSourceFactory
    {
        ITransientFilesDataSource CreateTransientFileDataSource();
    }
}
