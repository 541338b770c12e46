/*
 * Read-only description of a channel (id, name, data type, data source, interval and bytes per
 * sample) with a settable SessionContext.
 */
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IChannel
    {
        uint Id { get; }
        SessionContext SessionContext { get; set; }
        string Name { get; }
        DataType DataType { get; }
        ChannelDataSourceType DataSource { get; }
        long Interval { get; }
        int SampleSizeInBytes { get; }
    }
}
