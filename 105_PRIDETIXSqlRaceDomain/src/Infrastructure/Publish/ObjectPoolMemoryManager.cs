/*
 * Keeps a shared running byte count for pooled arrays and compares it against a limit taken from
 * the cache settings, given in megabytes of 1,000,000 bytes. Pools add and remove sizes through
 * Interlocked calls, so several threads can update the count, and they ask IsCacheFull before
 * caching an item.
 */
using System;
using System.Runtime;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal class ObjectPoolMemoryManager : IObjectPoolMemoryManager
    {
        public TimeSpan MaximumAllowedPermanencyInCache = TimeSpan.FromSeconds(5);

        public const int TimeIntervalInMilliseconds = 5000;
        private const long BytesInMegaByte = 1000 * 1000;
        public const double CacheTheshold = 0.8;
        public readonly long CacheCleanThreshold;
        public readonly long MaximumCacheAllowed;

        private static readonly int SizeOfDouble;
        private static readonly int SizeOfDataStatus = 2;
        private static readonly int SizeOfLong;
        private long currentSize = 0;

        static ObjectPoolMemoryManager()
        {
            SizeOfDouble = 8;
            SizeOfLong = 8;
        }

        public ObjectPoolMemoryManager(CacheSettings cacheSettings)
        {
            
            // A setting of 100 gives 100,000,000 bytes allowed and a clean threshold of 80,000,000
            // bytes.
            MaximumCacheAllowed = cacheSettings.ParameterDataPoolingSize * BytesInMegaByte;
            CacheCleanThreshold = (long) (MaximumCacheAllowed * CacheTheshold);
        }

        public long CurrentSize
        {
            get { return currentSize; }
            set { currentSize = value; }
        }

        public void AddElement(long sizeInByte)
        {
            System.Threading.Interlocked.Add(ref currentSize, sizeInByte);
        }

        /// <summary>
        /// Sizes are 8 bytes per long and per double and 2 per status value, so 10 of each add 180
        /// bytes.
        /// </summary>
        public void AddElement(int lengthLong, int lengthDouble, int lengthEnum)
        {
            int sizeInByte = lengthLong * SizeOfLong + lengthDouble * SizeOfDouble +
                             lengthEnum * SizeOfDataStatus;

            AddElement(sizeInByte);
        }

        public bool IsCacheFull()
        {
            return System.Threading.Interlocked.Read(ref this.currentSize) >= MaximumCacheAllowed;
        }

		/// <summary>
		/// True when adding sizeInByte would reach the limit, so an item that would land exactly on
		/// it is refused.
		/// </summary>
		public bool IsCacheFull(long sizeInByte)
		{
			return System.Threading.Interlocked.Read(ref this.currentSize) + sizeInByte >= MaximumCacheAllowed;
		}

	    public void RemoveElement(int sizeInBytes)
        {
            System.Threading.Interlocked.Add(ref currentSize, -sizeInBytes);
        }

	}
}
