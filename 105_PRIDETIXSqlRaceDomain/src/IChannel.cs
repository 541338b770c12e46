/*
 * Exposes a data channel's id, name, source, data type, sampling interval, sample size and
 * read-only flag, and makes copies given a channel id offset.
 */
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain;

public interface IChannel
{
    ChannelDataSourceType DataSource { get; }
    DataType DataType { get; }
    uint Id { get; }
    long Interval { get; }
    bool InMemory { get; }
    string Name { get; }
    string ParameterChannelKey { get; }
    bool ReadOnly { get; set; }
    int SampleSizeInBytes { get; }
    IChannel CreateCopy(uint channelIdOffset);
}
