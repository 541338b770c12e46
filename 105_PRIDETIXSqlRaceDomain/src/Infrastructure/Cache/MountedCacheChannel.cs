using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// A channel of a mounted session. Its data lives with the mount, so the sample count and
    /// coverage cursor are asked of the reader that serves the mount.
    /// </summary>
    internal sealed class MountedCacheChannel : CacheChannelBase
    {
        private readonly Func<uint, long> getSampleCount;
        private readonly Func<long> getCoverageCursor;

        public MountedCacheChannel(IChannel channel, ISessionContext context, Func<uint, long> getSampleCount, Func<long> getCoverageCursor)
            : base(channel, context)
        {
            this.getSampleCount = getSampleCount;
            this.getCoverageCursor = getCoverageCursor;
        }

        public override long CoverageCursor
        {
            get { return getCoverageCursor(); }
        }

        public override long GetSampleCount()
        {
            return getSampleCount(Id);
        }
    }
}
