/*
 * Stores a SampleDelta as start timestamp, interval, delta (8 bytes each), sample count (4 bytes)
 * and a trailing CanMerge flag. Deserialize passes that flag through to the constructor.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class SampleDeltaSerializerV2 : ISerializer<SampleDelta>
{
    public SampleDelta Deserialize(byte[] data)
    {
        using (var stream = new MemoryStream(data))
        {
            var currentSample = stream.ReadInt64();
            var nextSample = stream.ReadInt64();
            var diff = stream.ReadInt64();
            var numberSamples = stream.ReadInt32();
            var canMerge = stream.ReadBoolean();
            return new SampleDelta(currentSample, diff, numberSamples, nextSample, canMerge);
        }
    }

    public byte[] Serialize(SampleDelta sampleDelta)
    {
        // The stream comes from SerializationMemoryStreamPool rather than new, and ToArray is
        // taken inside the using block, before the stream is disposed.
        using (var stream = SerializationMemoryStreamPool.GetStream())
        {
            stream.WriteInt64(sampleDelta.StartTimestamp);
            stream.WriteInt64(sampleDelta.Interval);
            stream.WriteInt64(sampleDelta.Delta);
            stream.WriteInt32(sampleDelta.SampleCount);
            stream.WriteBoolean(sampleDelta.CanMerge);
            return stream.ToArray();
        }
    }
}
