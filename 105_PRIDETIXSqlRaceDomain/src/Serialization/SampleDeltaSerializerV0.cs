/*
 * Stores a SampleDelta in 24 bytes: start timestamp (8), interval (8), delta (4) and sample count
 * (4). The second long is read back as the constructor's last argument.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class SampleDeltaSerializerV0 : ISerializer<SampleDelta>
{

    public SampleDelta Deserialize(byte[] data)
    {
        using (var stream = new MemoryStream(data))
        {
            var currentSample = stream.ReadInt64();
            var nextSample = stream.ReadInt64();
            var diff = stream.ReadInt32();
            var numberSamples = stream.ReadInt32(); 
            return new SampleDelta(currentSample, diff, numberSamples, nextSample);
        }
            
    }

    public byte[] Serialize(SampleDelta sampleDelta)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            stream.WriteInt64(sampleDelta.StartTimestamp);
            stream.WriteInt64(sampleDelta.Interval);
            // Delta is narrowed to a 4-byte int by the cast, which is why Deserialize reads it
            // with ReadInt32.
            stream.WriteInt32((int)sampleDelta.Delta);
            stream.WriteInt32(sampleDelta.SampleCount);
            return stream.ToArray();
        }
    }
}
