/*
 * Shares one recyclable memory stream manager across serialization so streams reuse pooled
 * buffers.
 */
using System.IO;
using Microsoft.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal static class SerializationMemoryStreamPool
    {
        /// <summary>
        /// Free buffers beyond these pool caps are not kept for reuse.
        /// </summary>
        private static readonly RecyclableMemoryStreamManager StreamManager = new RecyclableMemoryStreamManager(new RecyclableMemoryStreamManager.Options
        {
            MaximumSmallPoolFreeBytes = 10 * 1024 * 1024,
            MaximumLargePoolFreeBytes = 20 * 1024 * 1024
        });
        
        public static MemoryStream GetStream() => StreamManager.GetStream();
    }
}
