/*
 * Selects, from all the cache channels, those to use for a requested interval.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IOutputChannelSelector
{
    List<ICacheChannel> SelectChannels(List<ICacheChannel> allChannels, long requestedInterval);
}
