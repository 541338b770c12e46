namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// The connection to a data service.
    /// </summary>
    public interface IServiceConnection
    {
        IServiceConnectionConfig Config { get; }
    }
}
