/*
 * Declares a subsampled channel that combines the cache-channel, channel metadata and disposal
 * contracts. It takes batches of MinimumMaximumMeanFloat values from a start time and returns
 * SubSampledDataSegment lists for a SampleRequest.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    internal interface ISubSampledChannel : ICacheChannel, IChannelMetaData, IDisposable
    {
        void AddChannelData(long startTime, int sampleCount, MinimumMaximumMeanFloat[] data);

        IList<SubSampledDataSegment> GetChannelData(SampleRequest sampleRequest);
    }
}
