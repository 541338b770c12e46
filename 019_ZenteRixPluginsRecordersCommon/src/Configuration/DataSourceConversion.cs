/*
 * Maps a recorder data source to the channel source type; both listed sources give Periodic, and
 * any other source returns the enum's default value because TryGetValue leaves the out value at
 * default.
 */
using PRIDETIX.SqlRace.Enumerators;
using System.Collections.Generic;


namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    static class DataSourceConversion
    {
        private static readonly Dictionary<DataSource, ChannelDataSourceType> DataSourceConversions = new Dictionary<DataSource, ChannelDataSourceType>
        {
            {DataSource.Periodic, ChannelDataSourceType.Periodic},
            // Values received over the network land as samples of a periodic channel.
            {DataSource.NETWORK, ChannelDataSourceType.Periodic}
        };

        public static ChannelDataSourceType GetDataSource(DataSource canDataSource)
        {
            ChannelDataSourceType dataSource;
            DataSourceConversions.TryGetValue(canDataSource, out dataSource);
            return dataSource;
        }
    }
}
