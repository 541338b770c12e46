/*
 * Builds the string keys for cache entries by joining a content hash, a block offset and, for
 * records, the record's uncompressed offset within that block, separated by slashes.
 */
namespace SELNEVO.FFC.Cache
{
    static class CacheKeyFunctions
    {
        public static string FormatIndexKey(string hash, long blockOffset)
        {
            return string.Format("{0}/{1}", hash, blockOffset);
        }

        public static string FormatBlockKey(string hash, long blockOffset)
        {
            return string.Format("{0}/{1}", hash, blockOffset);
        }

        public static string FormatRecordKey(string hash, long blockOffset, int uncompressedOffset)
        {
            return string.Format("{0}/{1}/{2}", hash, blockOffset, uncompressedOffset);
        }

        public static string FormatRecordRegionKey(string hash, long blockOffset, int uncompressedOffset, int count)
        {
            // For example, hash "ab", block offset 4096, uncompressed offset 12 and count 3 give
            // "ab/4096/12x3". The "x" separates the region length from the record offset.
            return string.Format("{0}/{1}/{2}x{3}", hash, blockOffset, uncompressedOffset, count);
        }
    }
}
