using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    /// <summary>
    /// A channel whose values are held in rows of a row data store. The samples live in the
    /// provider's stores, so the sample count, coverage cursor and change counter are asked of the
    /// provider.
    /// </summary>
    internal sealed class RowChannel : CacheChannelBase
    {
        private readonly Func<ICacheChannel, long> getSampleCount;
        private readonly Func<long> getCoverageCursor;
        private readonly Func<int> getDataChangedCounter;

        public RowChannel(IChannel channel, ISessionContext context, Func<ICacheChannel, long> getSampleCount, Func<long> getCoverageCursor, Func<int> getDataChangedCounter)
            : base(channel, context)
        {
            this.getSampleCount = getSampleCount;
            this.getCoverageCursor = getCoverageCursor;
            this.getDataChangedCounter = getDataChangedCounter;
        }

        public override long CoverageCursor => getCoverageCursor();

        public override long GetSampleCount()
        {
            return getSampleCount(this);
        }

        public override int GetDataChangedCounter()
        {
            return getDataChangedCounter();
        }
    }
}
