using ZenteRix.Api.Configuration;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A data source over a database connection.
    /// </summary>
    public interface IDatabaseDataSource : IDataSource
    {
        IDatabaseConnection Connection { get; }

        string GetConnectionString();
    }
}
