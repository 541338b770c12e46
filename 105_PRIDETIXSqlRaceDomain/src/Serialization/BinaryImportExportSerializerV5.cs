/*
 * Reads and writes the V5 entity section of a binary session import and export: two association
 * lists, one packed buffer of session entities, then the error definitions. Export writes the
 * child associates, the parent sessions, the packed buffer and the error definitions in that
 * order, and import reads the same fields in the same order, so a change to one side must be made
 * on the other as well. Both directions get their per-type serializers from
 * ImportExportSerializerFactory using the version passed to the constructor. In this version the
 * unlock-list checksums travel inside the packed entity buffer, as the last section appended to
 * it.
 */
using System;
using System.Collections.Concurrent;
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
    /// Subclass of the V4 serializer that replaces only the entity read and write steps; everything
    /// it does not override comes from the base class.
    /// </summary>
    internal class BinaryImportExportSerializerV5 : BinaryImportExportSerializerV4
    {
        /// <summary>
        /// Kept so the factory returns serializers that match the file's format version; the same
        /// value is also passed to the base constructor.
        /// </summary>
        private readonly Version fileSerialisationVersion;

        public BinaryImportExportSerializerV5(Version version) : base(version)
        {
            fileSerialisationVersion = version;
        }

        /// <summary>
        /// Runs with an open session-manager repository, which is disposed when the method returns,
        /// because each associate key is checked for existence before it is linked.
        /// </summary>
        protected override void DeserializeEntities(Stream stream, Session session)
        {
            using (var sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(session.SessionContext.ConnectionContext))
            {
                Log.Info("Session Import: Processing entities V5");
                var sessionEntitiesSerializer = ImportExportSerializerFactory.GetInstance<ISessionEntitiesSerializer>(fileSerialisationVersion);
                var defSerializer = ImportExportSerializerFactory.GetInstance<ISerializer<ErrorDefinition>>(fileSerialisationVersion);
                // Child associates are stored as a count followed, for each entry, by a GUID key,
                // two strings and an Int32 version.
                var childCount = stream.ReadInt32();
                var childSessionKeys = new List<ExtendedAssociate>(childCount);

                for (var index = 0; index < childCount; index++)
                {
                    var sessionKey = (SessionKey)stream.ReadGuid();
                    // For an entry whose session is not in this database, the strings and version
                    // are still read and discarded so the stream stays aligned for the next
                    // record. For example, with three children where the second is missing, all
                    // three records are consumed but only two are linked.
                    if (!sessionManagerRepository.SessionExists(sessionKey))
                    {
                        stream.ReadString();
                        stream.ReadString();
                        stream.ReadInt32();
                    }
                    else
                    {
                        // The arguments are evaluated left to right, which matches the written
                        // order of name, group, version.
                        childSessionKeys.Add(new ExtendedAssociate(sessionKey, stream.ReadString(), stream.ReadString(), stream.ReadInt32()));
                    }
                }

                // Master records use the same layout and the same skip rule as child records.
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

                // The whole entity block arrives as one byte array, and each Deserialize call
                // below is given that same buffer.
                var entitiesBuffer = stream.ReadByteArray();

                var sessionItems = sessionEntitiesSerializer.DeserializeSessionItems(entitiesBuffer);
                var sessionMarkers = sessionEntitiesSerializer.DeserializeMarkers(entitiesBuffer);
                var sessionConstants = sessionEntitiesSerializer.DeserializeConstants(entitiesBuffer);

                var sessionLaps = sessionEntitiesSerializer.DeserializeLaps(entitiesBuffer);
                var sessionLapItems = sessionEntitiesSerializer.DeserializeLapItems(entitiesBuffer);
                var sessionLapConstants = sessionEntitiesSerializer.DeserializeLapConstants(entitiesBuffer);

                // Linear and bilinear maps are merged into one list before they are added to the
                // session; the lap maps are merged the same way.
                var maps = sessionEntitiesSerializer.DeserializeLinearMaps(entitiesBuffer);
                maps.AddRange(sessionEntitiesSerializer.DeserializeBilinearMaps(entitiesBuffer));

                var lapMaps = sessionEntitiesSerializer.DeserializeLapLinearMaps(entitiesBuffer);
                lapMaps.AddRange(sessionEntitiesSerializer.DeserializeLapBilinearMaps(entitiesBuffer));

                var unlockLists = sessionEntitiesSerializer.DeserializeUnlockListChecksums(entitiesBuffer);

                // Error definitions follow the entity buffer as a count and then one byte array
                // per definition. They are read here so the stream position is correct for
                // anything read after this method.
                var errorDefinitionCount = stream.ReadInt32();
                var errorDefinitions = new List<ErrorDefinition>();
                for (var index = 0; index < errorDefinitionCount; index++)
                {
                    var defBytes = stream.ReadByteArray();
                    errorDefinitions.Add(defSerializer.Deserialize(defBytes));
                }

                // Entities are attached to the session only after every read from the stream has
                // finished, so a failure while parsing stops before anything is added.
                sessionItems.ForEach(session.Items.Add);
                sessionLapItems.ForEach(session.LapCollection.LapItems.Add);
                sessionLaps.ForEach(session.LapCollection.Add);
                sessionLapConstants.ForEach(session.LapCollection.Constants.Add);
                sessionConstants.ForEach(session.Constants.Add);
                sessionMarkers.ForEach(session.Markers.Add);

                Log.Info($"Session {session.Key} has {childSessionKeys.Count} child");
                // Only associates whose session exists locally reach these calls.
                childSessionKeys.ForEach(x=>session.AssociateWithChild(x.SessionKey, x.AssociatedName, x.AssociateGroup, x.Version));
                Log.Info($"Session {session.Key} has {masterSessionKeys.Count} masters");
                masterSessionKeys.ForEach(x=>session.AssociateWithParent(x.SessionKey, x.AssociatedName, x.AssociateGroup, x.Version));

                maps.ForEach(session.Maps.Add);
                lapMaps.ForEach(session.LapCollection.Maps.Add);
                // Each checksum entry passes its string value first and its uint key second to
                // AddUnlockList.
                unlockLists.ForEach(x => session.AddUnlockList(x.Value, x.Key));

                Log.Info("Session Import: Completed processing entities");
            }
        }

        /// <summary>
        /// Writes the fields in the order DeserializeEntities reads them, with each list preceded
        /// by its count so the reader knows how many records follow.
        /// </summary>
        protected override void SerializeSessionEntities(Session session, Stream stream)
        {
            Log.Info("Session Export: Processing session entities V5");
            var sessionEntitiesSerializer = ImportExportSerializerFactory.GetInstance<ISessionEntitiesSerializer>(fileSerialisationVersion);
            var defSerializer = ImportExportSerializerFactory.GetInstance<ISerializer<ErrorDefinition>>(fileSerialisationVersion);

            // The ExtendedAssociates collection is written as the child list that the reader links
            // with AssociateWithChild.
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

            // The parent sessions are materialised once, so the count written and the records
            // written come from the same snapshot.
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

            // The entity sections are concatenated into one buffer, which is written as a single
            // byte array after the association lists.
            var entitiesBuffer = new List<byte>();
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLaps(ExportedLaps(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeMarkers(ExportedMarkers(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeConstants(ExportedConstants(session)));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapConstants(ExportedLapConstants(session)));

            // Byte-array items are rebuilt with their content from GetBinaryData, so the exported
            // item carries the bytes themselves; items of other types pass through unchanged.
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
            // Only lap items whose lap number IsOfExportedLap accepts are written.
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapItems(lapItems.Where(x => IsOfExportedLap(session, x.LapNumber))));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLinearMaps(session.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeBilinearMaps(session.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapLinearMaps(session.LapCollection.Maps));
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeLapBilinearMaps(session.LapCollection.Maps));
            // The checksum section is written from a newly created dictionary, so it holds no
            // entries; the import side still reads this section from the buffer.
            var xdUnlockList = new ConcurrentDictionary<uint, string>();
            entitiesBuffer.AddRange(sessionEntitiesSerializer.SerializeUnlockListChecksums(xdUnlockList));

            // Each error definition is serialized on its own and written as a separate byte array
            // after the count.
            stream.WriteByteArray(entitiesBuffer.ToArray());
            stream.WriteInt32(session.ErrorDefinitions.Count);
            foreach (var errorDefinitionBytes in session.ErrorDefinitions.Select(defSerializer.Serialize))
            {
                stream.WriteByteArray(errorDefinitionBytes);
            }

            Log.Info("Session Export: Completed processing session entities");
        }
    }
}
