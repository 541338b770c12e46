/*
 * A periodic data provider that adds sample blocks per channel through a Try method, which outputs
 * the affected IPeriodicChannel.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface IPeriodicDataProvider : IDataProvider, IDisposable
{
    IPeriodicChannel GetPeriodicChannel(uint channelId);

    bool TryAddChannelData(uint channelId, long timeStamp, int sampleCount, byte[] data, out IPeriodicChannel channel);
}
