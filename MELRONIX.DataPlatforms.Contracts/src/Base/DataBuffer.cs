using System;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;
using MessagePack;

namespace MELRONIX.DataPlatforms.Contracts.Base
{
    /// <summary>
    /// A block of logged bytes on its way to decoding, with the session it belongs to and how the
    /// block is laid out; session start and stop markers carry no bytes.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class DataBuffer
    {
        public RecordDataType RecordDataType { get; set; }
        public string SessionKey { get; set; }
        public string DataSource { get; set; }
        public DateTimeOffset TimestampEpoch { get; set; }
        public byte[] Buffer { get; set; }
        public int NumPackageStructs { get; set; }
        public int PackageDataLength { get; set; }
        public ulong PackageId { get; set; }
        public int PackageLeaderLength { get; set; }
        public int PackageTrailerLength { get; set; }
        public DateTime ReceiveAtDecodingEndpointTime { get; set; }
        public DateTime StreamingTime { get; set; }
        public bool TelemSyncHeader { get; set; }
        public long TimeSinceStart { get; set; }
        public int TotalDataLength { get; set; }
    }
}
