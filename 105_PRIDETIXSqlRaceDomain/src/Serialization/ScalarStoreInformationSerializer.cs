/*
 * Writes a scalar data store's cell layout as a count followed by a channel id, row offset and
 * byte size per cell, and rebuilds the store from that form.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ScalarStoreInformationSerializer : IStreamSerializer2<ScalarDataStoreInformation>
    {
        public ScalarDataStoreInformation Deserialize(Stream stream)
        {
            var rowLength = stream.ReadInt32();
            var dataCells = new List<ScalarDataCell>();

            // A zero or negative count skips the loop and yields a store with no cells.
            for (var i = 0; i < rowLength; i++)
            {
                var channelId = stream.ReadUInt32();
                var offsetInRow = stream.ReadInt32();
                var sizeInBytes = stream.ReadInt32();

                dataCells.Add(new ScalarDataCell(channelId, offsetInRow, sizeInBytes));
            }

            return new ScalarDataStoreInformation(dataCells);
        }

        public void Serialize(ScalarDataStoreInformation item, Stream stream)
        {
            // The count goes first so Deserialize knows how many triples follow.
            stream.WriteInt32(item.ScalarDataCells.Length);

            foreach (var cell in item.ScalarDataCells)
            {
                stream.WriteUInt32(cell.ChannelId);
                stream.WriteInt32(cell.OffsetInRow);
                stream.WriteInt32(cell.SizeInBytes);
            }
        }
    }
}
