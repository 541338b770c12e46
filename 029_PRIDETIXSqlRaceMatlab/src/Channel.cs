/*
 * Builds library channel objects from plain numbers by casting the data type byte and the data
 * source integer to their enumerations. The five-argument overload passes an empty string as the
 * parameter channel key.
 */
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Matlab
{
    public static class Channel
    {
        public static Domain.Channel Create(uint id, string name, long interval, byte dataType, int dataSourceType, string parameterChannelKey)
        {
            // An enum cast does no range check, so a number with no named member still yields a
            // channel rather than an error.
            DataType sqlRaceDataType = (DataType)dataType;
            ChannelDataSourceType channelDataSourceType = (ChannelDataSourceType)dataSourceType;

            return new Domain.Channel(id, name, interval, sqlRaceDataType, channelDataSourceType, parameterChannelKey);
        }
        public static Domain.Channel Create(uint id, string name, long interval, byte dataType, int dataSourceType)
        {
            DataType sqlRaceDataType = (DataType)dataType;
            ChannelDataSourceType channelDataSourceType = (ChannelDataSourceType)dataSourceType;

            return new Domain.Channel(id, name, interval, sqlRaceDataType, channelDataSourceType, "");
        }
    }
}
