/*
 * Writes a whole session to a stream as a file header followed by typed blocks in a fixed order:
 * configuration XML, binary item data, timestamps, row definitions, then filestream data. Each
 * block is built and serialized by its own FileBlock class, while the exporter collects the inputs
 * from the session, its repositories and the serializer factory.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Enumerators;
	using Infrastructure.InversionOfControl;
	using Repositories.Interfaces;

    internal class SessionExporter : ExportFileBase
	{
		public SessionExporter()
		{
			// The header records the latest serialization version, while the configuration XML is
			// produced by the serializer matching the session's MinimumVersionToRead.
			FileHeader = new FileHeader(FileType.Session, SerializerFactory.GetLatestSerializationVersion());
		}

		private FileHeader FileHeader { get; set; }

		public void Export(Session session, Stream stream)
		{
			FileHeader.Write(stream);

			ExportSessionConfiguration(session, stream);
			ExportBinaryItemData(session, stream);
			ExportSessionTimestamps(session, stream);
			ExportRowDefinitions(session, stream);
			ExportFilestreamData(session, stream);
		}

		private void ExportSessionTimestamps(Session session, Stream stream)
		{
			var fileBlock = new SessionTimestampsFileBlock(session);
			fileBlock.Serialize(stream);
		}

		private void ExportSessionConfiguration(Session session, Stream stream)
		{
			var fileBlock = new SessionConfigurationFileBlock();
			// The flags are combined with | so the serializer receives every listed entity group
			// in a single value.
			const SessionEntities sessionEntitiesToExport =
				SessionEntities.Directory | SessionEntities.Configuration | SessionEntities.Source | SessionEntities.DataItems |
				SessionEntities.Devices | SessionEntities.Laps | SessionEntities.SystemEvents;

			// System.Version throws if MinimumVersionToRead is not a valid version string.
			var serializationVersion = new System.Version(session.MinimumVersionToRead);
			var sessionSerializer = SerializerFactory.GetInstance<ISessionXmlSerializer>(serializationVersion);

			var sessionXml = sessionSerializer.Serialize(session, new List<string>(), sessionEntitiesToExport);
			fileBlock.Serialize(stream, sessionXml);
		}

		private void ExportBinaryItemData(Session session, Stream stream)
		{
			var itemRepository = ServiceLocator.GetInstance<IBinaryItemRepository<SessionDataItem>>(session.SessionContext);

			// Only items whose value is a byte[] get a binary block, and session items are written
			// before lap items.
			foreach (var item in session.Items.Where(x => x.Value is byte[]))
			{
				var fileBlock = new BinaryItemFileBlock(item, itemRepository);
				fileBlock.Serialize(stream);
			}

			foreach (var item in session.Laps.LapItems.Where(x => x.Value is byte[]))
			{
				var fileBlock = new BinaryItemFileBlock(item, itemRepository);
				fileBlock.Serialize(stream);
			}
		}

		private void ExportFilestreamData(Session session, Stream stream)
		{
			var channelDataStreamRepository = GetChannelDataStreamRepository(session.SessionContext);

			// One block is written per entry returned here, and every block reads through the same
			// repository.
			var filestreamsToExport = channelDataStreamRepository.GetFilestreamDetails();
			foreach (var filestreamToExport in filestreamsToExport)
			{
				var fileBlock = new FilestreamDataFileBlock(filestreamToExport, channelDataStreamRepository);
				fileBlock.Serialize(stream);
			}
		}

		private void ExportRowDefinitions(Session session, Stream stream)
		{
			var fileBlock = new RowDefinitionFileBlock(session.DistributionProvider.GetRowStoresInformation());
			fileBlock.Serialize(stream);
		}
	}
}
