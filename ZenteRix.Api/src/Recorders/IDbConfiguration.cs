namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// A database that recorders write their sessions to.
    /// </summary>
    public interface IDbConfiguration
    {
        string DbEngine { get; }

        string DataSource { get; }

        string SqlRaceConnectionString { get; }
    }
}
