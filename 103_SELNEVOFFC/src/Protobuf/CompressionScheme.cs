using Google.Protobuf.Reflection;

namespace SELNEVO.FFC.Protobuf
{
    // Compression schemes for the fast config format.
    public enum CompressionScheme
    {
        /// <summary>
        /// Zero is the protobuf default, so an unset scheme reads as no compression.
        /// </summary>
        [OriginalName("COMPRESSION_SCHEME_NONE")]
        None = 0,
        [OriginalName("COMPRESSION_SCHEME_SNAPPY")]
        Snappy = 1,
        [OriginalName("COMPRESSION_SCHEME_DEFLATE")]
        Deflate = 2,
    }
}
