/*
 * A sub-sampled data provider that adds MinimumMaximumMeanFloat blocks per channel from a start
 * time and outputs the affected ISubSampledChannel.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

/// <summary>
/// Service for sub-sampled data.
/// </summary>
internal interface ISubSampledDataProvider : IDataProvider, IDisposable
{
    bool TryAddChannelData(uint channelId, long startTime, int sampleCount, MinimumMaximumMeanFloat[] data, out ISubSampledChannel subSampledChannel);
}
