using System;
using Google.Protobuf;
using Microsoft.Extensions.Caching.Memory;

namespace SELNEVO.FFC.Cache
{
    internal partial class NetStandardFastConfigMemoryCache
    {
        /// <summary>
        /// Size of a single index message is its serialized size, in line with the record
        /// collections.
        /// </summary>
        private MemoryCacheEntryOptions MakeCacheEntryOptions(IMessage message, TimeSpan expiration)
        {
            return new MemoryCacheEntryOptions()
            {
                SlidingExpiration = expiration,
                Size = message.CalculateSize()
            };
        }
    }
}
