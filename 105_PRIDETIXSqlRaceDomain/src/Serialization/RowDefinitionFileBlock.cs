using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Row definitions block of a session file: the count of row stores, then each row store's
    /// information.
    /// </summary>
    internal class RowDefinitionFileBlock : FileBlockBase
    {
        public const ushort Version = 1;

        private readonly IList<RowStoreInformation> rowStoresInformation;

        public RowDefinitionFileBlock(IEnumerable<RowStoreInformation> rowStoresInformation) : base(BlockType.RowDefinitions, Version)
        {
            // This is copied to a list so the count written in Serialize matches the items
            // written, even when the source is a lazy query.
            this.rowStoresInformation = rowStoresInformation.ToList();
        }

        public void Serialize(Stream stream)
        {
            var serializer = new RowStoreInformationSerializer();
            // The body is buffered so its length is known before the metadata that precedes it is
            // written.
            using var blockData = new MemoryStream();
            blockData.WriteInt32(rowStoresInformation.Count);
            foreach (var rowStoreInformation in rowStoresInformation)
            {
                serializer.Serialize(rowStoreInformation, blockData);
            }

            WriteMetaData(stream, (uint)blockData.Length);
            blockData.WriteTo(stream);
        }

        public static void ProcessBlock(Stream stream, Session session)
        {
            var serializer = new RowStoreInformationSerializer();
            // The count comes before the items. A count of zero adds nothing, and definitions are
            // added in stored order.
            var count = stream.ReadInt32();
            for (var index = 0; index < count; index++)
            {
                session.DistributionProvider.AddRowDefinition(serializer.Deserialize(stream));
            }
        }
    }
}
