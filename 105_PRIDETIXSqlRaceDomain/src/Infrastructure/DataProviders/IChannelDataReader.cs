using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Enumerators;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// Read a channel's metadata or data
/// </summary>
internal interface IChannelDataReader
{
    /// <remarks>
    /// Used for getting channel min/max and creating cache channels.
    /// </remarks>
    ICacheChannel GetChannel(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType);

    /// <remarks>
    /// Used for getting metadata and creating cache channels
    /// </remarks>
    IList<DataSegmentBase> GetDataForChannel(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType, long startTimeStamp, long endTimeStamp);

    /// <summary>
    /// Gets the time range of a channel.
    /// </summary>
    TimeRange? GetChannelTimeRange(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType);

    /// <summary>
    /// Creates cache channels for the given channels.
    /// </summary>
    List<ICacheChannel> GetChannels(IEnumerable<IChannel> cacheChannels);

    IList<DataSegmentBase> GetDataForChannel(ISessionContext sessionContext, uint channelId, long startTimeStamp, long endTimeStamp);

    /// <summary>
    /// Widens the range for the channel, for example so that data just outside the edges can be
    /// read.
    /// </summary>
    TimeRange GetExtendedRange(ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp);

    /// <summary>
    /// The mapper converts values to times and times to values for the named parameter.
    /// </summary>
    long[] GetMappedTimestamps(string mapperName, string parameterName, double[] values);

    double[] GetMappedValues(string mapperName, string parameterName, long[] times);

    IMapper GetMapper(string mapperName, string parameterName);

    /// <summary>
    /// The time range to read for the parameter data request.
    /// </summary>
    TimeRange GetRequestTimerange(IParameterData data);
}
