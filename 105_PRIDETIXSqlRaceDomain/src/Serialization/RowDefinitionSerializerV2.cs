/*
 * Reads and writes a RowDataDefinition as a 4-byte cell count followed by one 12-byte entry per
 * cell: channel id (uint), offset in row and size in bytes. Two cells therefore take 4 + 2*12 = 28
 * bytes. On reading, an EntityId is also computed from the cells; it is not stored in the bytes.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class RowDefinitionSerializerV2 : ISerializer<RowDataDefinition>
{
    public RowDataDefinition Deserialize(byte[] data)
    {
        using var stream = new MemoryStream(data);
        var numberOfCells = stream.ReadInt32();
        var cellDefinitions = new List<RowDataCell>(numberOfCells);
        for (int i = 0; i < numberOfCells; ++i)
        {
            // C# evaluates arguments left to right, so the three reads fill channel id, offset and
            // size in stream order.
            cellDefinitions.Add(
                new RowDataCell(
                    stream.ReadUInt32(),
                    stream.ReadInt32(),
                    stream.ReadInt32()
                ));
        }

        return new RowDataDefinition(cellDefinitions)
        {
           EntityId = CreateEntityId(cellDefinitions)
        };
    }

    /// <summary>
    /// ORs the first cell's channel id with the cell count shifted into the top byte. For example,
    /// 3 cells with a first channel id of 0x10 give 0x03000010. At least one cell is needed, since
    /// cells[0] throws on an empty list, and only the low 8 bits of the count survive the shift.
    /// </summary>
    private uint CreateEntityId(List<RowDataCell> cells)
    {
        uint numberOfCellsShiftedIntoUintMostSignificantByte = (uint)(cells.Count << 24);

        return cells[0].ChannelId | numberOfCellsShiftedIntoUintMostSignificantByte;
    }

    public byte[] Serialize(RowDataDefinition item)
    {
        using (var stream = new MemoryStream())
        {
           stream.WriteInt32(item.RowDataCells.Count);
           foreach (var cell in item.RowDataCells)
           {
              stream.WriteUInt32(cell.ChannelId);
              stream.WriteInt32(cell.OffsetInRow);
              stream.WriteInt32(cell.SizeInBytes);
           }

           return stream.ToArray();
        }
    }
}
