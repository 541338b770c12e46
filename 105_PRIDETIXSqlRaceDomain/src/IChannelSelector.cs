/*
 * Picks the cache channels that serve a request at a given interval, optionally using
 * sub-sampling.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain;

internal interface IChannelSelector
{
    List<ICacheChannel> GetChannelsForRequest(long requestedInterval, bool useSubSampling);
}
