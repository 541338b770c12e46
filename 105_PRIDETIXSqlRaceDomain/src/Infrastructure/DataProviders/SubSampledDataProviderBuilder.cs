/*
 * Holds one session and three dependencies and passes them to each new SubSampledDataProvider, so
 * Build and Rebuild return fresh providers that share the same collaborators.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// This class is used to create instances of the SubSampledDataProvider
/// </summary>
internal class SubSampledDataProviderBuilder
{
    private readonly Session _session;
    private readonly IChannelMetaDataDal _channelMetaDataDal;
    private readonly IMemoryManager _memoryManager;
    private readonly IChannelDataStreamRepository _channelDataStreamRepository;

    public SubSampledDataProviderBuilder(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository)
    {
        _session = session;
        _channelMetaDataDal = channelMetaDataDal;
        _memoryManager = memoryManager;
        _channelDataStreamRepository = channelDataStreamRepository;
    }

    /// <summary>
    /// Each call constructs a new provider and nothing is cached, so repeated calls give separate
    /// instances.
    /// </summary>
    public ISubSampledDataProvider Build()
    {
        return new SubSampledDataProvider(_session, _channelMetaDataDal, _memoryManager, _channelDataStreamRepository);
    }

    /// <summary>
    /// Works like Build but also passes the given map of uint keys to long and TimeRange pairs to
    /// the provider constructor; the map is not checked here.
    /// </summary>
    public ISubSampledDataProvider Rebuild(Dictionary<uint, KeyValuePair<long, TimeRange>> channelMetaDatas)
    {
        return new SubSampledDataProvider(_session, _channelMetaDataDal, _memoryManager, _channelDataStreamRepository, channelMetaDatas);
    }
}
