/*
 * Reads and writes RowStoreInformation on a stream the caller supplies, starting at its current
 * position and leaving the stream open. The layout is a 4-byte cell count followed by channel id,
 * offset and size for each cell.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class RowStoreInformationSerializer : IStreamSerializer2<RowStoreInformation>
{
    public RowStoreInformation Deserialize(Stream stream)
    {
        var numberOfCells = stream.ReadInt32();
        var cellDefinitions = new List<RowDataCell>();
        for (int i = 0; i < numberOfCells; ++i)
        {
            cellDefinitions.Add(
                new RowDataCell(
                    stream.ReadUInt32(),
                    stream.ReadInt32(),
                    stream.ReadInt32()
                    ));
        }

        return new RowStoreInformation(cellDefinitions);
    }

    public void Serialize(RowStoreInformation item, Stream stream)
    {
        // RowDataCells is an array here, so its Length gives the count written ahead of the cells.
        stream.WriteInt32(item.RowDataCells.Length);

        foreach (var cell in item.RowDataCells)
        {
            stream.WriteUInt32(cell.ChannelId);
            stream.WriteInt32(cell.OffsetInRow);
            stream.WriteInt32(cell.SizeInBytes);
        }
    }
}
