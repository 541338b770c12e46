using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using Log = PRIDETIX.SqlRace.Common.Log;
using RdaSettings = PRIDETIX.SqlRace.Domain.Infrastructure.RdaSettings;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Writes and reads a whole session as one stream of sections: the session information, the
    /// configuration blocks, the entities, the RDA section (from format 1.1), the channel data time
    /// range, the row definitions, the scalar data definitions (from format 1.9) and the
    /// filestreams, each followed by its data. Every item is written by the serializer registered
    /// for the format version this instance was built with; reading goes through the utilities of
    /// that version. The version itself is not in the stream: the caller writes and reads it.
    /// </summary>
    internal class BinaryImportExportSerializer : ImportExportSerializerBase, ISessionImportExportSerializer
    {
        /// <summary>
        /// Serialize and Deserialize test the same two versions. A section written on one side must
        /// be read on the other, or every later section is misread.
        /// </summary>
        private static readonly Version RdaSectionVersion = new Version(1, 1);
        private static readonly Version ScalarDataDefinitionsVersion = new Version(1, 9);

        /// <summary>
        /// Number of progress steps reported: one after each section.
        /// </summary>
        private const int ProgressSteps = 8;

        private readonly Version fileSerialisationVersion;

        /// <summary>
        /// What the export being written holds of its session.
        /// </summary>
        private SessionExportSelection selection = SessionExportSelection.WholeSession;

        /// <summary>
        /// The version is not written to the stream. Reader and writer must be built with the same
        /// one.
        /// </summary>
        public BinaryImportExportSerializer(Version version)
        {
            fileSerialisationVersion = version;
        }

        public void Serialize(IClientSession clientSession, Stream stream, Action<int> progress)
        {
            Serialize(clientSession, stream, progress, SessionExportSelection.WholeSession);
        }

        /// <summary>
        /// Writes what the selection holds of the session: its parameters (with the channels they
        /// read), laps, markers, constants, and the stored data and events within its time range.
        /// </summary>
        public void Serialize(IClientSession clientSession, Stream stream, Action<int> progress, SessionExportSelection exportSelection)
        {
            var session = clientSession.Session;
            // This is stored in a field that the Exported helpers and SelectEvents read, so one
            // instance writes one export at a time.
            selection = exportSelection.ForSession(session);
            Log.Info($"Session Export: {session.Key} with serialization version {fileSerialisationVersion}");

            // When the selection carries an identifier, it replaces the session's own.
            var information = new BasicSessionInformation((Guid)session.Key, selection.SessionIdentifier ?? session.Identifier, session.StartTime, session.EndTime,
                session.TimeOfRecording, session.TeamId, session.SessionType, session.VersionUsedToRecord, session.MinimumVersionToRead);
            GetSerializer<IStreamSerializer2<BasicSessionInformation>>().Serialize(information, stream);
            ReportProgress(progress, 1);

            var configurationBlock = CreateConfigurationBlock(session, selection);
            // The configuration goes as a list of one block, with its count before it.
            SerializeItems(new[] { configurationBlock }, GetSerializer<IStreamSerializer2<UnlockListConfigurationBlock>>(), stream);
            ReportProgress(progress, 2);

            SerializeSessionEntities(session, stream);
            ReportProgress(progress, 3);

            if (fileSerialisationVersion >= RdaSectionVersion)
            {
                SerializeSessionRda(session, stream);
            }

            // Step 4 is reported even when there is no RDA section, so the percentages stay the
            // same for every version.
            ReportProgress(progress, 4);

            GetSerializer<IStreamSerializer2<SessionChannelDataTimeRange>>().Serialize(GetSessionChannelDataTimeRange(session), stream);
            ReportProgress(progress, 5);

            SerializeItems(session.DistributionProvider.GetRowStoresInformation().ToList(), GetSerializer<IStreamSerializer2<RowStoreInformation>>(), stream);
            ReportProgress(progress, 6);

            if (fileSerialisationVersion >= ScalarDataDefinitionsVersion)
            {
                SerializeItems(session.DistributionProvider.GetScalarStoresInformation().ToList(), GetSerializer<IStreamSerializer2<ScalarDataStoreInformation>>(), stream);
            }

            ReportProgress(progress, 7);

            // Stays null when no parameters are selected. Otherwise filestream entries follow the
            // channels put into the configuration block.
            var channelIds = selection.SelectsParameters ? new HashSet<uint>(configurationBlock.Channels.Select(x => x.Id)) : null;
            SerializeFilestreams(session, stream, entry => selection.IncludesEntry(entry, channelIds));
            ReportProgress(progress, 8);
            Log.Info("Session Export: Completed");
        }

        public IClientSession Deserialize(Stream stream, SessionManager sessionManager, SessionKey sessionKey, ConnectionContextBase connectionContext, Action<int> progress)
        {
            var utilities = GetSerializer<ISessionImportExportSerializerUtilities>();

            var information = utilities.DeserializeSessionInformation(fileSerialisationVersion, stream, sessionKey, connectionContext);
            Log.Info($"Session Import: {information.Key} with serialization version {fileSerialisationVersion}");
            // The session is created before the rest of the stream is read, so everything below
            // runs inside the try.
            var clientSession = sessionManager.CreateSessionWithTeamId(connectionContext.ConnectionString, (SessionKey)information.Key,
                information.Identifier, information.TimeOfRecording, information.TeamId, information.SessionType);
            // A refused or failed import closes the session it created, so that it is not left open.
            try
            {
                var session = clientSession.Session;
                ReportProgress(progress, 1);

                foreach (var configurationBlock in utilities.DeserializeSessionConfiguration(fileSerialisationVersion, stream))
                {
                    AddConfiguration(session, configurationBlock);
                }

                ReportProgress(progress, 2);

                // Sections are read in the order Serialize wrote them. Skipping or reordering one
                // leaves the stream out of step for all that follow.
                DeserializeEntities(stream, session);
                ReportProgress(progress, 3);

                if (fileSerialisationVersion >= RdaSectionVersion)
                {
                    DeserializeSessionRda(stream, session);
                }

                ReportProgress(progress, 4);

                var timeRange = utilities.DeserializeSessionTimeRange(fileSerialisationVersion, stream);
                // Session and channel timestamps come from the stored time range, not from the
                // imported data.
                session.ChannelDataWriter.UpdateSessionTimestamps(timeRange.StartTime, timeRange.EndTime);
                foreach (var channelTimeRange in timeRange.ChannelTimeRanges)
                {
                    session.ChannelDataWriter.UpdateChannelTimestamps(channelTimeRange.Key, channelTimeRange.Value.StartTime, channelTimeRange.Value.EndTime);
                }

                ReportProgress(progress, 5);

                foreach (var rowStoreInformation in utilities.DeserializeRowDefinitions(fileSerialisationVersion, stream))
                {
                    session.DistributionProvider.AddRowDefinition(rowStoreInformation);
                }

                ReportProgress(progress, 6);

                if (fileSerialisationVersion >= ScalarDataDefinitionsVersion)
                {
                    foreach (var scalarStoreInformation in utilities.DeserializeScalarDataDefinitions(fileSerialisationVersion, stream))
                    {
                        session.DistributionProvider.AddScalarDefinition(scalarStoreInformation);
                    }
                }

                ReportProgress(progress, 7);

                // ToList runs the whole read here, inside the try, and gives the count that is
                // logged.
                var filestreams = utilities.DeserializFilestreamDetails(fileSerialisationVersion, stream, session.SessionContext).ToList();
                Log.Info($"Session Import: {filestreams.Count} filestreams copied");
                ReportProgress(progress, 8);

                return clientSession;
            }
            catch
            {
                clientSession.Dispose();
                // throw; keeps the original exception and stack trace after the session is closed.
                throw;
            }
        }

        /// <summary>
        /// Reads the entities section and adds what it holds to the session. Links to sessions
        /// that are not in the target database are dropped; error definitions are read past, as
        /// they come with the configuration.
        /// </summary>
        protected virtual void DeserializeEntities(Stream stream, Session session)
        {
            Log.Info("Session Import: Processing entities");
            var entities = GetSerializer<ISessionImportExportSerializerUtilities>().DeserializeEntities(fileSerialisationVersion, stream);

            // The repository is used only to check that linked sessions exist, and is disposed
            // after the links are made.
            using (var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(session.SessionContext.ConnectionContext))
            {
                entities.SessionItems.ForEach(session.Items.Add);
                entities.LapItems.ForEach(session.LapCollection.LapItems.Add);
                entities.Laps.ForEach(session.LapCollection.Add);
                entities.LapConstants.ForEach(session.LapCollection.Constants.Add);
                entities.Constants.ForEach(session.Constants.Add);
                entities.Markers.ForEach(session.Markers.Add);

                // ToList is there because ForEach is a List method. A link is made only when its
                // session exists in the target database.
                entities.ChildSessions.Where(x => sessionManagerRepository.SessionExists(x.SessionKey)).ToList()
                    .ForEach(x => session.AssociateWithChild(x.SessionKey, x.AssociatedName, x.AssociateGroup, x.Version));
                entities.ParentSessions.Where(x => sessionManagerRepository.SessionExists(x.SessionKey)).ToList()
                    .ForEach(x => session.AssociateWithParent(x.SessionKey, x.AssociatedName, x.AssociateGroup, x.Version));

                entities.Maps.ForEach(session.Maps.Add);
                entities.LapMaps.ForEach(session.LapCollection.Maps.Add);
            }

            Log.Info("Session Import: Completed processing entities");
        }

        /// <summary>
        /// Writes the layout that DeserializeEntities reads: child links, parent links, the
        /// length-prefixed entities buffer, then the error definitions.
        /// </summary>
        protected virtual void SerializeSessionEntities(Session session, Stream stream)
        {
            Log.Info("Session Export: Processing session entities");
            var sessionEntitiesSerializer = GetSerializer<ISessionEntitiesSerializer>();
            var errorDefinitionSerializer = GetSerializer<ISerializer<ErrorDefinition>>();

            WriteAssociates(session.ExtendedAssociates.ToList(), stream);
            WriteAssociates(session.GetParentSessions().ToList(), stream);

            // Byte array items are rebuilt carrying the binary data taken from the collection, so
            // their bytes travel in the export. Other items go as they are.
            var items = session.Items.Select(item =>
                    item.ItemType == SessionItemType.ByteArray
                        ? new SessionDataItem(item.Name, session.Items.GetBinaryData(item))
                        : item)
                .ToList();
            var lapItems = session.LapCollection.LapItems.Select(item =>
                    item.ItemType == SessionItemType.ByteArray
                        ? new LapDataItem(item.LapNumber, item.Name, session.LapCollection.LapItems.GetBinaryData(item))
                        : item)
                .ToList();

            // The order of these parts is the order the entities reader expects. The whole buffer
            // goes as one byte array.
            var entitiesBuffer = new List<byte>();
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLaps(ExportedLaps(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeMarkers(ExportedMarkers(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeConstants(ExportedConstants(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapConstants(ExportedLapConstants(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeSessionItems(items));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapItems(lapItems.Where(x => IsOfExportedLap(session, x.LapNumber))));
            // Maps are written in full whatever the selection.
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLinearMaps(session.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeBilinearMaps(session.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapLinearMaps(session.LapCollection.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapBilinearMaps(session.LapCollection.Maps));
            stream.WriteByteArray(entitiesBuffer.ToArray());

            // All error definitions are written here whatever the selection. The importer reads
            // past them, so ExportErrors acts only through the configuration block.
            stream.WriteInt32(session.ErrorDefinitions.Count);
            foreach (var errorDefinition in session.ErrorDefinitions)
            {
                stream.WriteByteArray(errorDefinitionSerializer.Serialize(errorDefinition));
            }

            Log.Info("Session Export: Completed processing session entities");
        }

        /// <summary>
        /// The RDA section holds per-application settings; they are read to move past them, as the
        /// session keeps none.
        /// </summary>
        protected virtual void DeserializeSessionRda(Stream stream, Session session)
        {
            var rdaSettings = GetSerializer<ISessionImportExportSerializerUtilities>().DeserializeRda(fileSerialisationVersion, stream);
            Log.Info($"Session Import: {rdaSettings.Count} rda settings read for session {session.Key}");
        }

        /// <summary>
        /// The session keeps no per-application RDA settings, so the section is written with no
        /// entries; the count keeps the layout that DeserializeSessionRda reads.
        /// </summary>
        protected virtual void SerializeSessionRda(Session session, Stream stream)
        {
            // Always empty, so only a count of 0 is written and the loop never runs.
            var rdaSettings = new Dictionary<string, RdaSettings>();
            var serializer = GetSerializer<IStreamSerializer2<RdaSettings>>();
            stream.WriteInt32(rdaSettings.Count);
            foreach (var rdaSetting in rdaSettings)
            {
                stream.WriteString(rdaSetting.Key);
                serializer.Serialize(rdaSetting.Value, stream);
            }
        }

        /// <summary>
        /// The laps the export holds.
        /// </summary>
        protected IEnumerable<Lap> ExportedLaps(Session session)
        {
            // Laps are ordered by start time and copied into a list, so each call gives a fresh
            // snapshot.
            return session.LapCollection.OrderBy(x => x.StartTime).Where(selection.IncludesLap).ToList();
        }

        protected IEnumerable<Marker> ExportedMarkers(Session session)
        {
            // Markers are kept by their start timestamp only.
            return selection.ExportMarkers ? session.Markers.Where(x => selection.IncludesTime(x.StartTimestamp)).ToList() : new List<Marker>();
        }

        protected IEnumerable<Constant> ExportedConstants(Session session)
        {
            // Session constants are not filtered by time.
            return selection.ExportSessionConstants ? session.Constants : new List<Constant>();
        }

        protected IEnumerable<LapConstant> ExportedLapConstants(Session session)
        {
            return selection.ExportSessionConstants ? session.LapCollection.Constants.Where(x => IsOfExportedLap(session, x.LapNumber)).ToList() : new List<LapConstant>();
        }

        /// <summary>
        /// Whether lap constants and items of the lap number go into the export: all when no laps
        /// or time are selected, else those of the exported laps.
        /// </summary>
        protected bool IsOfExportedLap(Session session, short lapNumber)
        {
            // Without a time selection every lap number passes, including numbers that belong to
            // no lap.
            return !selection.SelectsTime || ExportedLaps(session).Any(x => x.Number == lapNumber);
        }

        private T GetSerializer<T>()
        {
            return ImportExportSerializerFactory.GetInstance<T>(fileSerialisationVersion);
        }

        private static void ReportProgress(Action<int> progress, int step)
        {
            // With 8 steps, step 3 gives 300 / 8 = 37, as integer division drops the rest; step 8
            // gives 100.
            progress?.Invoke(step * 100 / ProgressSteps);
        }

        /// <summary>
        /// The session's whole configuration as one block, identified by the session key so that an
        /// import into a store that already holds it reuses it.
        /// </summary>
        private static UnlockListConfigurationBlock CreateConfigurationBlock(Session session, SessionExportSelection selection)
        {
            // With a parameter selection, only channels read by the chosen channel-based
            // parameters go in. Parameters of other kinds bring no channels.
            var parameters = session.Parameters.Where(selection.IncludesParameter).ToList();
            var channels = selection.SelectsParameters
                ? session.UniqueChannels.Values.Where(c => parameters.OfType<ChannelBasedParameter>().Any(p => p.ChannelIds.Contains(c.Id))).ToList()
                : session.UniqueChannels.Values.ToList();
            var parameterGroups = new List<ParameterGroup>();
            // Groups are flattened depth first, each one followed by its own sub-groups.
            foreach (var applicationGroup in session.ApplicationGroups)
            {
                AddParameterGroups(parameterGroups, applicationGroup.SubGroups);
            }

            // A selection gets a new Guid as its identifier, so its partial configuration never
            // matches a set already in the target. A whole session uses its key, so such a set is
            // reused.
            return new UnlockListConfigurationBlock(
                Environment.UserName,
                session.ConnectionString,
                session.Key,
                parameters,
                session.ApplicationGroups,
                parameterGroups,
                session.Conversions,
                channels,
                selection.ExportEvents ? session.EventDefinitions : new List<EventDefinition>(),
                selection.ExportErrors ? session.ErrorDefinitions : new List<ErrorDefinition>(),
                0u,
                selection.SelectsParameters ? Guid.NewGuid().ToString() : session.Key.ToString(),
                true,
                0u,
                string.Empty);
        }

        private static void AddParameterGroups(List<ParameterGroup> parameterGroups, IEnumerable<ParameterGroup> subGroups)
        {
            foreach (var subGroup in subGroups)
            {
                parameterGroups.Add(subGroup);
                AddParameterGroups(parameterGroups, subGroup.SubGroups);
            }
        }

        /// <summary>
        /// Creates the configuration set in the target store unless one with the block's
        /// identifier is there already, then has the session log with it.
        /// </summary>
        private static void AddConfiguration(Session session, UnlockListConfigurationBlock configurationBlock)
        {
            var configurationSetManager = ConfigurationSetManager.CreateConfigurationSetManager();
            configurationSetManager.SessionId = session.Id;
            var connectionInformation = ConnectionStringParser.GetConnectionInformation(session.ConnectionString);
            // When a set with this identifier already exists, it is used as it is, and the block's
            // contents are not added.
            if (!configurationSetManager.Exists(connectionInformation, configurationBlock.Identifier))
            {
                var configSet = configurationSetManager.Create(session.ConnectionString, configurationBlock.Identifier, true);
                configSet.OwnerId = configurationBlock.OwnerId;
                configurationBlock.ApplicationGroups.ForEach(x => configSet.AddGroup(x));
                configSet.AddParameterGroups(configurationBlock.ParameterGroups);
                configSet.AddConversions(configurationBlock.Conversions);
                configSet.AddErrorDefinitions(configurationBlock.ErrorDefinitions);
                configSet.AddEventDefinitions(configurationBlock.EventDefinitions);
                configSet.AddChannels(configurationBlock.Channels.Cast<Channel>());
                configSet.AddParameters(configurationBlock.Parameters);
                configSet.Commit(null);
            }

            // Done in both cases, so the session logs against the identifier whether or not the
            // set was just created.
            session.UseLoggingConfigurationSet(configurationBlock.Identifier);
        }

        private static SessionChannelDataTimeRange GetSessionChannelDataTimeRange(Session session)
        {
            var channelTimeRanges = new List<KeyValuePair<uint, TimeRange>>();
            // Row data channels are left out, and so are channels with no time range.
            foreach (var channel in session.UniqueChannels.Values.Where(x => x.DataSource != PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType.RowData))
            {
                var timeRange = session.ChannelDataReader.GetChannelTimeRange(session.SessionContext, channel.Id, channel.DataSource);
                if (timeRange != null)
                {
                    channelTimeRanges.Add(new KeyValuePair<uint, TimeRange>(channel.Id, timeRange.Value));
                }
            }

            return new SessionChannelDataTimeRange(session.StartTime, session.EndTime, channelTimeRanges);
        }

        /// <summary>
        /// Writes the count of filestreams, then each one's details followed by its data, index and
        /// deltas index.
        /// </summary>
        private void SerializeFilestreams(Session session, Stream stream, Func<FileStreamIndexEntry, bool> include)
        {
            // Each copy is laid out as data, then data index, then deltas index. For example, with
            // DataLength 100 and DataIndexLength 40, the data is bytes 0 to 99, the index 100 to
            // 139, and the deltas from 140.
            var repository = GetChannelDataStreamRepository(session.SessionContext);
            var serializer = GetSerializer<IStreamSerializer2<FilestreamDetails>>();
            var filestreams = repository.GetFilestreamDetails();
            stream.WriteInt32(filestreams.Count);
            foreach (var filestream in filestreams)
            {
                using var copy = new MemoryStream();
                repository.CopyToStream(copy, filestream);
                var bytes = copy.ToArray();
                var dataLength = (int)filestream.DataLength;
                using var data = new MemoryStream();
                data.Write(bytes, 0, dataLength);
                // SelectEvents may append slots to data. The details are therefore built after
                // filtering, so that data.Length includes those slots.
                var dataIndex = FilterEntries(bytes, dataLength, (int)filestream.DataIndexLength, include, x => SelectEvents(x, bytes, data, filestream.FilestreamDatabaseVersion));
                var deltasIndex = FilterEntries(bytes, dataLength + (int)filestream.DataIndexLength, (int)filestream.DeltasIndexLength, include, x => x);
                serializer.Serialize(new FilestreamDetails(filestream.FileStreamInfo, filestream.DataType, data.Length, dataIndex.Length, deltasIndex.Length), stream);
                data.WriteTo(stream);
                stream.Write(dataIndex, 0, dataIndex.Length);
                stream.Write(deltasIndex, 0, deltasIndex.Length);
            }
        }

        /// <summary>
        /// The index entries, in the given part of a filestream copy, that the export includes, as
        /// the select gives them.
        /// </summary>
        private static byte[] FilterEntries(byte[] bytes, int offset, int length, Func<FileStreamIndexEntry, bool> include, Func<FileStreamIndexEntry, FileStreamIndexEntry> select)
        {
            var entrySerializer = new FileStreamIndexEntrySerializer();
            // Entries are read one after another until the end of the slice. Only included ones
            // are kept, in their original order.
            using var index = new MemoryStream(bytes, offset, length);
            using var kept = new MemoryStream();
            while (index.Position < index.Length)
            {
                var entry = entrySerializer.Deserialize(index);
                if (include(entry))
                {
                    entrySerializer.Serialize(select(entry), kept);
                }
            }

            return kept.ToArray();
        }

        /// <summary>
        /// A slot of events, when a time is selected, keeps only the events within it: they are
        /// written as a new slot after the filestream's data, and the entry points at that.
        /// </summary>
        private FileStreamIndexEntry SelectEvents(FileStreamIndexEntry entry, byte[] bytes, MemoryStream data, Version version)
        {
            // Only event slots are rewritten, and only when a time is selected. All other entries
            // point into the data as they are.
            if ((int)entry.ChannelType != (int)PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType.EventData || !selection.SelectsTime)
            {
                return entry;
            }

            var eventSerializer = DatabaseSerializerFactory.GetInstance<ISerializer<Event>>(version);
            using var slot = new MemoryStream(bytes, (int)entry.OffsetInFileStream, entry.CompressedDataLength);
            var events = slot.DeserializeItems(eventSerializer).Where(x => selection.IncludesTime(x.TimeStamp)).ToList();
            // The offset is taken before writing, so the entry points at the start of the new
            // slot. For example, if data is 500 bytes and 60 are written, the offset is 500 and
            // both lengths are 60.
            var offset = data.Length;
            events.SerializeToStream(eventSerializer, data);
            entry.SetFilestreamDetails(offset, (int)(data.Length - offset), (int)(data.Length - offset));
            return entry;
        }

        private static void WriteAssociates(IList<ExtendedAssociate> associates, Stream stream)
        {
            // A count comes first; an empty list writes just 0.
            stream.WriteInt32(associates.Count);
            foreach (var associate in associates)
            {
                stream.WriteGuid((Guid)associate.SessionKey);
                stream.WriteString(associate.AssociatedName);
                stream.WriteString(associate.AssociateGroup);
                stream.WriteInt32(associate.Version);
            }
        }

        private static void SerializeItems<T>(IList<T> items, IStreamSerializer2<T> serializer, Stream stream)
        {
            // A count comes first; an empty list writes just 0 and no items.
            stream.WriteInt32(items.Count);
            foreach (var item in items)
            {
                serializer.Serialize(item, stream);
            }
        }
    }
}
