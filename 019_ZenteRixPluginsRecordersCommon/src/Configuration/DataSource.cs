/*
 * Signal data source, mapped by DataSourceConversion.GetDataSource when a channel is added.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public enum DataSource
    {
        Periodic,
        NETWORK
    }
}
