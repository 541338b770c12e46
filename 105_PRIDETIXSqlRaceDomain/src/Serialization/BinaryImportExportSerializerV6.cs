/*
 * Reads and writes the V6 binary session format. It keeps the V5 layout for associations, the
 * packed entity buffer and error definitions, but no longer puts unlock-list checksums inside that
 * buffer. Unlock lists and their checksums are handled instead by separate RDA methods, through an
 * IStreamSerializer3 chosen by version, which write the unlock lists first and then the checksums.
 * Every read is positional, with no field tags, so each writer and its reader must stay mirrored
 * field for field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.RDA;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using Constant = PRIDETIX.SqlRace.Domain.Constant;
using Log = PRIDETIX.SqlRace.Common.Log;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Inherits from V5 and overrides both entity methods and both RDA methods.
    /// </summary>
    internal class BinaryImportExportSerializerV6 : BinaryImportExportSerializerV5
    {
        /// <summary>
        /// A separate copy of the version, because the V5 field is private; it is used to pick the
        /// factory serializers for this format.
        /// </summary>
        private readonly Version fileSerialisationVersion;

        public BinaryImportExportSerializerV6(Version version) : base(version)
        {
            fileSerialisationVersion = version;
        }

        /// <summary>
        /// Same flow as the V5 reader, except that no unlock-list checksums are taken from the
        /// entity buffer.
        /// </summary>
        protected override void DeserializeEntities(Stream stream, Session session)
        {
            using (var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(session.SessionContext.ConnectionContext))
            {
                Log.Info("Session Import: Processing entities V6");
                var sessionEntitiesSerializer = ImportExportSerializerFactory.GetInstance<ISessionEntitiesSerializer>(fileSerialisationVersion);
                var defSerializer = ImportExportSerializerFactory.GetInstance<ISerializer<ErrorDefinition>>(fileSerialisationVersion);
                // Child records are a count followed by, for each entry, a GUID key, two strings
                // and an Int32 version.
                var childCount = stream.ReadInt32();
                var childSessionKeys = new List<ExtendedAssociate>(childCount);

                for (var index = 0; index < childCount; index++)
                {
                    var sessionKey = (SessionKey)stream.ReadGuid();
                    // For a missing session the strings and version are still read and discarded
                    // to keep the stream aligned. For example, with two children of which one is
                    // unknown, both records are consumed and one is linked.
                    if (!sessionManagerRepository.SessionExists(sessionKey))
                    {
                        stream.ReadString();
                        stream.ReadString();
                        stream.ReadInt32();
                    }
                    else
                    {
                        childSessionKeys.Add(new ExtendedAssociate(sessionKey, stream.ReadString(), stream.ReadString(), stream.ReadInt32()));
                    }
                }

                // Master records share the child layout and the same skip rule.
                var masterCount = stream.ReadInt32();
                var masterSessionKeys = new List<ExtendedAssociate>(masterCount);

                for (var index = 0; index < masterCount; index++)
                {
                    var sessionKey = (SessionKey)stream.ReadGuid();
                    if (!sessionManagerRepository.SessionExists(sessionKey))
                    {
                        stream.ReadString();
                        stream.ReadString();
                        stream.ReadInt32();
                    }
                    else
                    {
                        masterSessionKeys.Add(new ExtendedAssociate(sessionKey, stream.ReadString(), stream.ReadString(), stream.ReadInt32()));
                    }
                }

                // One byte array holds every entity section, and each Deserialize call below
                // receives that same buffer.
                var entitiesBuffer = stream.ReadByteArray();

                var sessionItems = sessionEntitiesSerializer.DeserializeSessionItems(entitiesBuffer);
                var sessionMarkers = sessionEntitiesSerializer.DeserializeMarkers(entitiesBuffer);
                var sessionConstants = sessionEntitiesSerializer.DeserializeConstants(entitiesBuffer);

                var sessionLaps = sessionEntitiesSerializer.DeserializeLaps(entitiesBuffer);
                var sessionLapItems = sessionEntitiesSerializer.DeserializeLapItems(entitiesBuffer);
                var sessionLapConstants = sessionEntitiesSerializer.DeserializeLapConstants(entitiesBuffer);

                // Linear and bilinear maps, and their lap counterparts, are merged before they are
                // attached.
                var maps = sessionEntitiesSerializer.DeserializeLinearMaps(entitiesBuffer);
                maps.AddRange(sessionEntitiesSerializer.DeserializeBilinearMaps(entitiesBuffer));

                var lapMaps = sessionEntitiesSerializer.DeserializeLapLinearMaps(entitiesBuffer);
                lapMaps.AddRange(sessionEntitiesSerializer.DeserializeLapBilinearMaps(entitiesBuffer));

                // The error definitions are read as a count plus one byte array each, which moves
                // the stream past this section.
                var errorDefinitionCount = stream.ReadInt32();
                var errorDefinitions = new List<ErrorDefinition>();
                for (var index = 0; index < errorDefinitionCount; index++)
                {
                    var defBytes = stream.ReadByteArray();
                    errorDefinitions.Add(defSerializer.Deserialize(defBytes));
                }

                // Nothing is added to the session until all reads from the stream are finished.
                sessionItems.ForEach(session.Items.Add);
                sessionLapItems.ForEach(session.LapCollection.LapItems.Add);
                sessionLaps.ForEach(session.LapCollection.Add);
                sessionLapConstants.ForEach(session.LapCollection.Constants.Add);
                sessionConstants.ForEach(session.Constants.Add);
                sessionMarkers.ForEach(session.Markers.Add);

                Log.Info($"Session {session.Key} has {childSessionKeys.Count} child");
                childSessionKeys.ForEach(x=>session.AssociateWithChild(x.SessionKey, x.AssociatedName, x.AssociateGroup, x.Version));
                Log.Info($"Session {session.Key} has {masterSessionKeys.Count} masters");
                masterSessionKeys.ForEach(x=>session.AssociateWithParent(x.SessionKey, x.AssociatedName, x.AssociateGroup, x.Version));

                maps.ForEach(session.Maps.Add);
                lapMaps.ForEach(session.LapCollection.Maps.Add);

                Log.Info("Session Import: Completed processing entities");
            }
        }

        /// <summary>
        /// Reads two lists in sequence with one serializer: the full unlock lists first, then the
        /// checksum pairs. This order must match SerializeSessionRda.
        /// </summary>
        protected override void DeserializeSessionRda(Stream stream, Session session)
        {
            Log.Info("Session Import: Processing session rda information");

            var serializer = ImportExportSerializerFactory.GetInstance<IStreamSerializer3>(fileSerialisationVersion);
            serializer.Deserialize(stream, out IList<IParameterUnlockList> unlocks);

            foreach (var unlock in unlocks)
            {
                // Each parameter unlock list is attached as a whole object.
                session.AddUnlockList(unlock);
            }

            serializer.Deserialize(stream, out IList<KeyValuePair<uint, string>> checksums);

            foreach (var checksum in checksums)
            {
                // Checksums arrive as uint keys with string values; AddUnlockList takes the string
                // value first and the uint key second.
                session.AddUnlockList(checksum.Value, checksum.Key);
            }

            Log.Info("Session Import: Completed processing session rda information");
        }

        /// <summary>
        /// Writes the V5 layout without the checksum section, which is now written by
        /// SerializeSessionRda.
        /// </summary>
        protected override void SerializeSessionEntities(Session session, Stream stream)
        {
            Log.Info("Session Export: Processing session entities V6");
            var sessionEntitiesSerializer = ImportExportSerializerFactory.GetInstance<ISessionEntitiesSerializer>(fileSerialisationVersion);
            var defSerializer = ImportExportSerializerFactory.GetInstance<ISerializer<ErrorDefinition>>(fileSerialisationVersion);

            // ExtendedAssociates become the child list, written with a count and then key, name,
            // group and version for each entry.
            var childSessions = session.ExtendedAssociates;
            stream.WriteInt32(childSessions.Count);
            Log.Info($"Session {session.Key} has {childSessions.Count} child");
            foreach (var childSession in childSessions)
            {
                stream.WriteGuid(childSession.SessionKey);
                stream.WriteString(childSession.AssociatedName);
                stream.WriteString(childSession.AssociateGroup);
                stream.WriteInt32(childSession.Version);
            }

            // Materialised once, so the count and the records written after it agree.
            var parentSessions = session.GetParentSessions().ToList();
            stream.WriteInt32(parentSessions.Count);
            Log.Info($"Session {session.Key} has {parentSessions.Count} parents");
            foreach (var masterSession in parentSessions)
            {
                stream.WriteGuid(masterSession.SessionKey);
                stream.WriteString(masterSession.AssociatedName);
                stream.WriteString(masterSession.AssociateGroup);
                stream.WriteInt32(masterSession.Version);
            }

            var entitiesBuffer = new List<byte>();
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLaps(ExportedLaps(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeMarkers(ExportedMarkers(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeConstants(ExportedConstants(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapConstants(ExportedLapConstants(session)));

            // Byte-array items are replaced by copies that hold their content from GetBinaryData;
            // items of other types are exported as they are.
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

            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeSessionItems(items));
            // Lap items are limited to those whose lap number IsOfExportedLap accepts.
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapItems(lapItems.Where(x => IsOfExportedLap(session, x.LapNumber))));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLinearMaps(session.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeBilinearMaps(session.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapLinearMaps(session.LapCollection.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapBilinearMaps(session.LapCollection.Maps));

            // The concatenated sections are written as one byte array, followed by the error
            // definition count and one byte array per definition.
            stream.WriteByteArray(entitiesBuffer.ToArray());
            stream.WriteInt32(session.ErrorDefinitions.Count);
            foreach (var errorDefinitionBytes in session.ErrorDefinitions.Select(defSerializer.Serialize))
            {
                stream.WriteByteArray(errorDefinitionBytes);
            }


            Log.Info("Session Export: Completed processing session entities");
        }

        /// <summary>
        /// Unlock lists and checksums are taken from a single GetUnlockListForSerializer call and
        /// written in the order DeserializeSessionRda reads them: lists first, then checksums.
        /// </summary>
        protected override void SerializeSessionRda(Session session, Stream stream)
        {
            Log.Info("Session Export: Processing session rda information");
            var serializer = ImportExportSerializerFactory.GetInstance<IStreamSerializer3>(fileSerialisationVersion);
            UnlockListDalResult rdaInformation = session.GetUnlockListForSerializer();
            serializer.Serialize(rdaInformation.UnlockLists, stream);
            serializer.Serialize(rdaInformation.Checksums, stream);
            Log.Info("Session Export: Completed processing session rda information");
        }
    }
}
