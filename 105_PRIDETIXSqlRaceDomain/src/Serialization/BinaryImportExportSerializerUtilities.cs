using System;
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using RdaSettings = PRIDETIX.SqlRace.Domain.Infrastructure.RdaSettings;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Reads the sections of a session file. Every list section is an Int32 count followed by the
    /// items; each item is read by the serializer registered for the file's format version.
    /// </summary>
    internal class BinaryImportExportSerializerUtilities : ISessionImportExportSerializerUtilities
    {
        /// <summary>
        /// A key other than SessionKey.Empty replaces the key stored in the file, so the session can
        /// be imported under a new key.
        /// </summary>
        public BasicSessionInformation DeserializeSessionInformation(Version version, Stream stream, SessionKey sessionKey, ConnectionContextBase connectionContext)
        {
            // The serializer is picked by the file's format version, so every section in one file
            // is read with the layout of that version.
            var serializer = ImportExportSerializerFactory.GetInstance<IStreamSerializer2<BasicSessionInformation>>(version);
            var information = serializer.Deserialize(stream);
            // An empty key keeps the key stored in the file. Any other key rebuilds the
            // information around it.
            if (sessionKey == SessionKey.Empty)
            {
                return information;
            }

            // Every field except the key is passed through from what was read. A field added to
            // BasicSessionInformation must also be added here, or it is lost when importing under
            // a new key.
            return new BasicSessionInformation((Guid)sessionKey, information.Identifier, information.StartTime, information.EndTime,
                information.TimeOfRecording, information.TeamId, information.SessionType, information.VersionUsedToRecord,
                information.MinimumVersionToRead);
        }

        public IEnumerable<UnlockListConfigurationBlock> DeserializeSessionConfiguration(Version version, Stream stream)
        {
            return DeserializeItems(ImportExportSerializerFactory.GetInstance<IStreamSerializer2<UnlockListConfigurationBlock>>(version), stream);
        }

        /// <summary>
        /// Reads the child links, the parent links, the length-prefixed entities buffer and the
        /// error definitions, in the order the exporter writes them.
        /// </summary>
        public SessionEntityInfo DeserializeEntities(Version version, Stream stream)
        {
            var sessionEntitiesSerializer = ImportExportSerializerFactory.GetInstance<ISessionEntitiesSerializer>(version);
            var errorDefinitionSerializer = ImportExportSerializerFactory.GetInstance<ISerializer<ErrorDefinition>>(version);
            var entities = new SessionEntityInfo();

            // Child links come before parent links in the stream. Swapping these two calls would
            // read each list into the other.
            ReadAssociates(stream, entities.ChildSessions);
            ReadAssociates(stream, entities.ParentSessions);

            // All the entity groups below are decoded from this one buffer, and each call is given
            // the whole buffer. The stream moves past the buffer only once.
            var entitiesBuffer = stream.ReadByteArray();
            entities.SessionItems = sessionEntitiesSerializer.DeserializeSessionItems(entitiesBuffer);
            entities.Markers = sessionEntitiesSerializer.DeserializeMarkers(entitiesBuffer);
            entities.Constants = sessionEntitiesSerializer.DeserializeConstants(entitiesBuffer);
            entities.Laps = sessionEntitiesSerializer.DeserializeLaps(entitiesBuffer);
            entities.LapItems = sessionEntitiesSerializer.DeserializeLapItems(entitiesBuffer);
            entities.LapConstants = sessionEntitiesSerializer.DeserializeLapConstants(entitiesBuffer);
            entities.Maps = sessionEntitiesSerializer.DeserializeLinearMaps(entitiesBuffer);
            // Linear and bilinear maps share one list, with the linear maps first. The lap maps
            // below follow the same rule.
            entities.Maps.AddRange(sessionEntitiesSerializer.DeserializeBilinearMaps(entitiesBuffer));
            entities.LapMaps = sessionEntitiesSerializer.DeserializeLapLinearMaps(entitiesBuffer);
            entities.LapMaps.AddRange(sessionEntitiesSerializer.DeserializeLapBilinearMaps(entitiesBuffer));

            // The error definitions follow the entities buffer. Each one is its own
            // length-prefixed byte array, not part of that buffer.
            var errorDefinitionCount = stream.ReadInt32();
            for (var index = 0; index < errorDefinitionCount; index++)
            {
                entities.ErrorDefinitions.Add(errorDefinitionSerializer.Deserialize(stream.ReadByteArray()));
            }

            return entities;
        }

        /// <summary>
        /// Reads the count, then each application name and its settings.
        /// </summary>
        public Dictionary<string, RdaSettings> DeserializeRda(Version version, Stream stream)
        {
            var serializer = ImportExportSerializerFactory.GetInstance<IStreamSerializer2<RdaSettings>>(version);
            var rdaSettings = new Dictionary<string, RdaSettings>();
            var count = stream.ReadInt32();
            for (var index = 0; index < count; index++)
            {
                var applicationName = stream.ReadString();
                // A repeated application name overwrites the earlier entry instead of throwing, so
                // the last settings read for a name win.
                rdaSettings[applicationName] = serializer.Deserialize(stream);
            }

            return rdaSettings;
        }

        public SessionChannelDataTimeRange DeserializeSessionTimeRange(Version version, Stream stream)
        {
            return ImportExportSerializerFactory.GetInstance<IStreamSerializer2<SessionChannelDataTimeRange>>(version).Deserialize(stream);
        }

        public IEnumerable<RowStoreInformation> DeserializeRowDefinitions(Version version, Stream stream)
        {
            return DeserializeItems(ImportExportSerializerFactory.GetInstance<IStreamSerializer2<RowStoreInformation>>(version), stream);
        }

        public IEnumerable<ScalarDataStoreInformation> DeserializeScalarDataDefinitions(Version version, Stream stream)
        {
            return DeserializeItems(ImportExportSerializerFactory.GetInstance<IStreamSerializer2<ScalarDataStoreInformation>>(version), stream);
        }

        /// <summary>
        /// Each filestream's details are followed by its data, index and deltas index; the bytes
        /// are copied into the session's store as they are read, through the session's channel
        /// data writer, which refuses channel data without a licence.
        /// </summary>
        public IEnumerable<FilestreamDetails> DeserializFilestreamDetails(Version version, Stream stream, ISessionContext sessionContext)
        {
            var serializer = ImportExportSerializerFactory.GetInstance<IStreamSerializer2<FilestreamDetails>>(version);
            var repository = ServiceLocator.GetInstance<IChannelDataStreamRepository>(sessionContext);
            var session = ServiceLocator.GetInstance<IActiveSessionManager>().GetSession(new SessionKeyContext(sessionContext.SessionKey, sessionContext.ConnectionContext));
            // This cast requires the active session to be a Session whose writer is a
            // ChannelDataWriter. Any other implementation throws InvalidCastException here.
            var channelDataWriter = (ChannelDataWriter)((Session)session).ChannelDataWriter;
            var filestreams = new List<FilestreamDetails>();
            var count = stream.ReadInt32();
            for (var index = 0; index < count; index++)
            {
                var details = serializer.Deserialize(stream);
                // This must run before the next details are read. The bytes of this filestream lie
                // between its details and the next filestream's details.
                channelDataWriter.CopyFromStream(repository, stream, details);
                filestreams.Add(details);
            }

            return filestreams;
        }

        private static void ReadAssociates(Stream stream, List<ExtendedAssociate> associates)
        {
            var count = stream.ReadInt32();
            for (var index = 0; index < count; index++)
            {
                // Each associate is a Guid key, two strings and an Int32, read in that order.
                var sessionKey = (SessionKey)stream.ReadGuid();
                associates.Add(new ExtendedAssociate(sessionKey, stream.ReadString(), stream.ReadString(), stream.ReadInt32()));
            }
        }

        private static List<T> DeserializeItems<T>(IStreamSerializer2<T> serializer, Stream stream)
        {
            var count = stream.ReadInt32();
            // The count is used as the initial capacity. A negative count throws
            // ArgumentOutOfRangeException, and zero gives an empty list.
            var items = new List<T>(count);
            for (var index = 0; index < count; index++)
            {
                items.Add(serializer.Deserialize(stream));
            }

            return items;
        }
    }
}
