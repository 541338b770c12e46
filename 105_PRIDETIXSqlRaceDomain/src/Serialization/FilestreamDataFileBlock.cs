using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Filestream block of a session file: the filestream's details, then its data, index and
    /// deltas index as stored.
    /// </summary>
    internal class FilestreamDataFileBlock : FileBlockBase
    {
        public const ushort Version = 1;

        private readonly FilestreamDetails filestreamDetails;
        private readonly IChannelDataStreamRepository repository;

        public FilestreamDataFileBlock(FilestreamDetails filestreamDetails, IChannelDataStreamRepository repository) : base(BlockType.FilestreamData, Version)
        {
            this.filestreamDetails = filestreamDetails;
            this.repository = repository;
        }

        public void Serialize(Stream stream)
        {
            using var details = new MemoryStream();
            new FilestreamDetailsSerializerV2().Serialize(filestreamDetails, details);
            // The block length counts the serialized details plus the three stored lengths,
            // because CopyToStream writes the data, index and deltas index after the details. For
            // example, 40 bytes of details, 1000 of data, 64 of index and 16 of deltas give 1120.
            var blockLength = details.Length + filestreamDetails.DataLength + filestreamDetails.DataIndexLength + filestreamDetails.DeltasIndexLength;

            // The metadata carries the length, so it has to be written before any of the block
            // body.
            WriteMetaData(stream, (uint)blockLength);
            details.WriteTo(stream);
            repository.CopyToStream(stream, filestreamDetails);
        }

        public static void ProcessBlock(Stream stream, Session session, IChannelDataStreamRepository repository)
        {
            // The details come first in the block, so they are read before the stored data is
            // copied. The session's ChannelDataWriter must be a ChannelDataWriter, or the cast
            // throws InvalidCastException.
            var details = new FilestreamDetailsSerializerV2().Deserialize(stream);
            ((ChannelDataWriter)session.ChannelDataWriter).CopyFromStream(repository, stream, details);
        }
    }
}
