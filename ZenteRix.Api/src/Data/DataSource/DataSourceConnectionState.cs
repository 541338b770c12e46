namespace ZenteRix.Api.Data.DataSource
{
    public enum DataSourceConnectionState
    {
    }
}
