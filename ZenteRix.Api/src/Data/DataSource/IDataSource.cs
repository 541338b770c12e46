namespace ZenteRix.Api.Data.DataSource
{
    public interface IDataSource
    {
    }
}
