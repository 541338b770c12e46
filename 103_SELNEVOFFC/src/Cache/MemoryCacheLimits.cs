/*
 * Groups a megabyte size limit and an expiration for each of the block, record and index memory
 * caches, defaulting to 64 MB each and 900, 300 and 300 seconds.
 */
using System;

namespace SELNEVO.FFC.Cache
{
    /// <summary>
    /// Size limits and expiration times for the memory caches.
    /// 
    /// Internal. Do not use.
    /// </summary>
    internal class MemoryCacheLimits
    {
        public static readonly TimeSpan DefaultBlockCacheExpiration = TimeSpan.FromSeconds(900);
        public static readonly TimeSpan DefaultRecordCacheExpiration = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan DefaultIndexCacheExpiration = TimeSpan.FromSeconds(300);
        /// <summary>
        /// At 64 MB the memory cache's byte limit is 64 * 1024 * 1024 = 67,108,864.
        /// </summary>
        public const int DefaultBlockCacheLimitMB = 64;
        public const int DefaultRecordCacheLimitMB = 64;
        public const int DefaultIndexCacheLimitMB = 64;

        public int BlockCacheLimitMB { get; set; } = DefaultBlockCacheLimitMB;
        public int RecordCacheLimitMB { get; set; } = DefaultRecordCacheLimitMB;
        public int IndexCacheLimitMB { get; set; } = DefaultIndexCacheLimitMB;
        /// <summary>
        /// The memory cache reads size limits once when it is built but reads expirations on each
        /// Put, so later changes here affect only expirations.
        /// </summary>
        public TimeSpan BlockCacheExpiration { get; set; } = DefaultBlockCacheExpiration;
        public TimeSpan RecordCacheExpiration { get; set; } = DefaultRecordCacheExpiration;
        public TimeSpan IndexCacheExpiration { get; set; } = DefaultIndexCacheExpiration;
    }
}
