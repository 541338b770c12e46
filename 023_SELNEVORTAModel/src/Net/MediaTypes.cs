/*
 * Holds the vendor media-type strings for delimited or chunked protobuf payloads and for two
 * configuration formats.
 */
namespace SELNEVO.RTA.Model.Net {
    public static class MediaTypes {
        public const string DelimitedProtobuf = "application/vnd.mat.protobuf+delimited";
        public const string ChunkedProtobuf = "application/vnd.mat.protobuf+chunked";
        public const string JsonConfig = "application/vnd.mat.config+json";
        public const string FastConfig = "application/vnd.mat.config+ffc";
    }
}
