/*
 * Joins the cache channel and metadata contracts into a disposable periodic channel that takes raw
 * sample bytes by start time and count, and returns periodic segments for a sample request.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Periodic;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IPeriodicChannel : ICacheChannel, IChannelMetaData, IDisposable
    {
        void AddChannelData(long startTimestamp, int sampleCount, byte[] data);

        IList<PeriodicDataSegment> GetChannelData(SampleRequest sampleRequest);
    }
}
