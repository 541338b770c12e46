/*
 * Adds a 32-bit lap Id ahead of the version 0 lap fields for message version 25. The Id is written
 * first, read back first, then set on the lap that the base method builds.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class BinaryLapSerializerV2 : BinaryLapSerializer
{
    public override SerializerSelector selector
        => new SerializerSelector(MessageEntityType.Lap, MessageVersion.Version25);

    protected override void SerializeLap(Lap lap, MemoryStream stream)
    {
        stream.WriteInt32(lap.Id);

        base.SerializeLap(lap, stream);
    }

    protected override Lap DeserializeLap(MemoryStream stream)
    {
        var id = stream.ReadInt32();

        // The Id must be read before calling the base, because it sits ahead of the base fields.
        var lap = base.DeserializeLap(stream);

        lap.Id = id;

        return lap;
    }
}
