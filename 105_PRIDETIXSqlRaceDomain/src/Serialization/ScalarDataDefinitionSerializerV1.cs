/*
 * Reads and writes a ScalarDataDefinition as a 4-byte cell count followed by a channel id (uint),
 * offset and size for each cell, 12 bytes per cell. Three cells therefore take 4 + 3*12 = 40
 * bytes. It replaces the base class, whose methods return null and an empty array.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class ScalarDataDefinitionSerializerV1 : ScalarDataDefinitionSerializer
{
   public override ScalarDataDefinition Deserialize(byte[] data)
   {
      using (var stream = new MemoryStream(data))
      {
         var numberOfCells = stream.ReadInt32();
         var cellDefinitions = new List<ScalarDataCell>(numberOfCells);
         for (var i = 0; i < numberOfCells; ++i)
         {
            // The three reads run left to right, matching the channel id, offset, size order in
            // which Serialize writes each cell.
            cellDefinitions.Add(
               new ScalarDataCell(
                  stream.ReadUInt32(),
                  stream.ReadInt32(),
                  stream.ReadInt32()
               ));
         }

         return new ScalarDataDefinition(cellDefinitions);
      }
   }

   public override byte[] Serialize(ScalarDataDefinition item)
   {
      using (var stream = new MemoryStream())
      {
         stream.WriteInt32(item.ScalarDataCells.Count);
         foreach (var cell in item.ScalarDataCells)
         {
            stream.WriteUInt32(cell.ChannelId);
            stream.WriteInt32(cell.OffsetInRow);
            stream.WriteInt32(cell.SizeInBytes);
         }

         return stream.ToArray();
      }
   }
}
