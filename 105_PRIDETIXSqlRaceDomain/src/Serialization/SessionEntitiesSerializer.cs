using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Packs each kind of session entity into its own block: a UInt32 tag (the SessionEntities
    /// value of the kind) followed by a length-prefixed byte array holding an Int32 count and that
    /// many length-prefixed items. The Deserialize methods find their block by tag in a buffer that
    /// holds several blocks back to back. The per-entity serializers are resolved either for a file
    /// format version or for a message version.
    /// </summary>
    internal class SessionEntitiesSerializer : ISessionEntitiesSerializer, ISelectableFactorySerializer
    {
        /// <summary>
        /// Tag of the unlock-list checksums block, the flag after the last SessionEntities value.
        /// </summary>
        private const uint UnlockListChecksumsTag = 0x800;

        /// <summary>
        /// These two are set only by the message-version constructor. An instance built for a file
        /// format version has no factory for BuildNewWith to reuse.
        /// </summary>
        private readonly MessageVersionSerializerFactory messageFactory;
        private readonly MessageVersion messageVersion;

        private readonly ISerializer<Lap> lapSerializer;
        private readonly ISerializer<LapDataItem> lapItemsSerializer;
        private readonly ISerializer<SessionDataItem> sessionItemsSerializer;
        private readonly ISerializer<Constant> constantsSerializer;
        private readonly ISerializer<LapConstant> lapConstantsSerializer;
        private readonly ISerializer<Marker> markerSerializer;
        private readonly ISerializer<LinearMap> linearMapSerializer;
        private readonly ISerializer<LapLinearMap> lapLinearMapSerializer;
        private readonly ISerializer<BilinearMap> bilinearMapSerializer;
        private readonly ISerializer<LapBilinearMap> lapBilinearMapSerializer;

        /// <summary>
        /// Resolves every per-entity serializer registered for the file format version.
        /// </summary>
        public SessionEntitiesSerializer(Version version, IVersionSpecificInstanceFactory factory)
        {
            lapSerializer = factory.GetInstance<ISerializer<Lap>>(version);
            lapItemsSerializer = factory.GetInstance<ISerializer<LapDataItem>>(version);
            sessionItemsSerializer = factory.GetInstance<ISerializer<SessionDataItem>>(version);
            constantsSerializer = factory.GetInstance<ISerializer<Constant>>(version);
            lapConstantsSerializer = factory.GetInstance<ISerializer<LapConstant>>(version);
            markerSerializer = factory.GetInstance<ISerializer<Marker>>(version);
            linearMapSerializer = factory.GetInstance<ISerializer<LinearMap>>(version);
            lapLinearMapSerializer = factory.GetInstance<ISerializer<LapLinearMap>>(version);
            bilinearMapSerializer = factory.GetInstance<ISerializer<BilinearMap>>(version);
            lapBilinearMapSerializer = factory.GetInstance<ISerializer<LapBilinearMap>>(version);
        }

        /// <summary>
        /// Resolves every per-entity serializer registered for the message version, so a buffer
        /// must be read with the version that wrote it.
        /// </summary>
        public SessionEntitiesSerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
        {
            messageFactory = factory;
            this.messageVersion = messageVersion;
            lapSerializer = factory.GetInstance<ISerializer<Lap>>(new SerializerSelector(MessageEntityType.Lap, messageVersion));
            lapItemsSerializer = factory.GetInstance<ISerializer<LapDataItem>>(new SerializerSelector(MessageEntityType.LapDataItem, messageVersion));
            sessionItemsSerializer = factory.GetInstance<ISerializer<SessionDataItem>>(new SerializerSelector(MessageEntityType.SessionDataItem, messageVersion));
            constantsSerializer = factory.GetInstance<ISerializer<Constant>>(new SerializerSelector(MessageEntityType.Constant, messageVersion));
            lapConstantsSerializer = factory.GetInstance<ISerializer<LapConstant>>(new SerializerSelector(MessageEntityType.LapConstant, messageVersion));
            markerSerializer = factory.GetInstance<ISerializer<Marker>>(new SerializerSelector(MessageEntityType.Marker, messageVersion));
            linearMapSerializer = factory.GetInstance<ISerializer<LinearMap>>(new SerializerSelector(MessageEntityType.LinearMap, messageVersion));
            lapLinearMapSerializer = factory.GetInstance<ISerializer<LapLinearMap>>(new SerializerSelector(MessageEntityType.LapLinearMap, messageVersion));
            bilinearMapSerializer = factory.GetInstance<ISerializer<BilinearMap>>(new SerializerSelector(MessageEntityType.BilinearMap, messageVersion));
            lapBilinearMapSerializer = factory.GetInstance<ISerializer<LapBilinearMap>>(new SerializerSelector(MessageEntityType.LapBilinearMap, messageVersion));
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SessionEntityCollection, messageVersion);

        /// <summary>
        /// The new instance reuses the same message factory and resolves every per-entity
        /// serializer again for the given version.
        /// </summary>
        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionEntitiesSerializer(messageFactory, version);
        }

        public IList<Lap> DeserializeLaps(byte[] data)
        {
            return DeserializeBlock(SessionEntities.Laps, data, lapSerializer);
        }

        public IList<LapDataItem> DeserializeLapItems(byte[] data)
        {
            return DeserializeBlock(SessionEntities.LapItems, data, lapItemsSerializer);
        }

        public IList<SessionDataItem> DeserializeSessionItems(byte[] data)
        {
            return DeserializeBlock(SessionEntities.Items, data, sessionItemsSerializer);
        }

        public IList<Constant> DeserializeConstants(byte[] data)
        {
            return DeserializeBlock(SessionEntities.Constants, data, constantsSerializer);
        }

        public IList<LapConstant> DeserializeLapConstants(byte[] data)
        {
            return DeserializeBlock(SessionEntities.LapConstants, data, lapConstantsSerializer);
        }

        /// <summary>
        /// Linear and bilinear maps share the Maps tag; each reader takes the first block with that
        /// tag, so the linear block is found by the linear reader and the bilinear block is looked
        /// for after it.
        /// </summary>
        public List<MapBase> DeserializeLinearMaps(byte[] data)
        {
            // Occurrence 0 takes the first Maps block, so the linear block must be placed before
            // the bilinear one. If a buffer holds only a bilinear Maps block, this reader parses
            // it with the linear serializer.
            return DeserializeBlock(SessionEntities.Maps, data, linearMapSerializer).Cast<MapBase>().ToList();
        }

        public List<LapMapBase> DeserializeLapLinearMaps(byte[] data)
        {
            // The same rule applies to LapMaps: the lap linear block must come before the lap
            // bilinear block.
            return DeserializeBlock(SessionEntities.LapMaps, data, lapLinearMapSerializer).Cast<LapMapBase>().ToList();
        }

        public List<MapBase> DeserializeBilinearMaps(byte[] data)
        {
            // Occurrence 1 skips the first Maps block. A buffer with a single Maps block gives an
            // empty list here.
            return DeserializeBlock(SessionEntities.Maps, data, bilinearMapSerializer, 1).Cast<MapBase>().ToList();
        }

        public List<LapMapBase> DeserializeLapBilinearMaps(byte[] data)
        {
            return DeserializeBlock(SessionEntities.LapMaps, data, lapBilinearMapSerializer, 1).Cast<LapMapBase>().ToList();
        }

        public IList<Marker> DeserializeMarkers(byte[] data)
        {
            return DeserializeBlock(SessionEntities.Markers, data, markerSerializer);
        }

        /// <summary>
        /// Reads the checksums block: a count, then each application id and its checksum text. A
        /// buffer without the block gives an empty dictionary.
        /// </summary>
        public ConcurrentDictionary<uint, string> DeserializeUnlockListChecksums(byte[] data)
        {
            var checksums = new ConcurrentDictionary<uint, string>();
            var bytes = GetEntityBytes(UnlockListChecksumsTag, data, 0);
            if (bytes != null)
            {
                using var stream = new MemoryStream(bytes);
                var count = stream.ReadInt32();
                for (var index = 0; index < count; index++)
                {
                    var applicationId = stream.ReadUInt32();
                    // A repeated application id does not throw; the indexer keeps the later
                    // checksum.
                    checksums[applicationId] = stream.ReadString();
                }
            }

            return checksums;
        }

        public byte[] SerializeMarkers(IEnumerable<Marker> markers)
        {
            return SerializeBlock(SessionEntities.Markers, markers, markerSerializer);
        }

        public byte[] SerializeLapLinearMaps(IEnumerable<LapMapBase> maps)
        {
            // Only lap linear maps are written; bilinear ones in the same input go through
            // SerializeLapBilinearMaps. Both blocks carry the LapMaps tag, so the caller's
            // concatenation order decides which reader gets which.
            return SerializeBlock(SessionEntities.LapMaps, maps.OfType<LapLinearMap>(), lapLinearMapSerializer);
        }

        public byte[] SerializeLinearMaps(IEnumerable<MapBase> maps)
        {
            // Only linear maps are written here. The block shares the Maps tag with
            // SerializeBilinearMaps, and the same ordering rule applies.
            return SerializeBlock(SessionEntities.Maps, maps.OfType<LinearMap>(), linearMapSerializer);
        }

        public byte[] SerializeLapBilinearMaps(IEnumerable<LapMapBase> maps)
        {
            return SerializeBlock(SessionEntities.LapMaps, maps.OfType<LapBilinearMap>(), lapBilinearMapSerializer);
        }

        public byte[] SerializeBilinearMaps(IEnumerable<MapBase> maps)
        {
            return SerializeBlock(SessionEntities.Maps, maps.OfType<BilinearMap>(), bilinearMapSerializer);
        }

        public byte[] SerializeLapConstants(IEnumerable<LapConstant> constants)
        {
            return SerializeBlock(SessionEntities.LapConstants, constants, lapConstantsSerializer);
        }

        public byte[] SerializeConstants(IEnumerable<Constant> constants)
        {
            return SerializeBlock(SessionEntities.Constants, constants, constantsSerializer);
        }

        public byte[] SerializeLapItems(IEnumerable<LapDataItem> items)
        {
            return SerializeBlock(SessionEntities.LapItems, items, lapItemsSerializer);
        }

        public byte[] SerializeSessionItems(IEnumerable<SessionDataItem> items)
        {
            return SerializeBlock(SessionEntities.Items, items, sessionItemsSerializer);
        }

        public byte[] SerializeLaps(IEnumerable<Lap> laps)
        {
            return SerializeBlock(SessionEntities.Laps, laps, lapSerializer);
        }

        public byte[] SerializeUnlockListChecksums(ConcurrentDictionary<uint, string> unlockListChecksums)
        {
            // Entries are written inline as id then text, not as length-prefixed items as in
            // SerializeBlock. DeserializeUnlockListChecksums reads exactly this shape.
            using var entityStream = new MemoryStream();
            entityStream.WriteInt32(unlockListChecksums.Count);
            foreach (var checksum in unlockListChecksums)
            {
                entityStream.WriteUInt32(checksum.Key);
                entityStream.WriteString(checksum.Value);
            }

            using var stream = new MemoryStream();
            stream.WriteUInt32(UnlockListChecksumsTag);
            stream.WriteByteArray(entityStream.ToArray());
            return stream.ToArray();
        }

        private static byte[] SerializeBlock<T>(SessionEntities entityType, IEnumerable<T> entities, ISerializer<T> serializer)
        {
            using var stream = new MemoryStream();
            stream.WriteUInt32((uint)entityType);
            // The entities are enumerated once into a list before encoding, so a lazy source is
            // not run twice.
            stream.WriteByteArray(entities.ToList().GetBinary(serializer));
            return stream.ToArray();
        }

        private static List<T> DeserializeBlock<T>(SessionEntities entityType, byte[] data, ISerializer<T> serializer, int occurrence = 0)
        {
            // A buffer without the block gives an empty list, never null.
            var entities = new List<T>();
            var bytes = GetEntityBytes((uint)entityType, data, occurrence);
            if (bytes != null)
            {
                using var stream = new MemoryStream(bytes);
                var count = stream.ReadInt32();
                for (var index = 0; index < count; index++)
                {
                    // Each item is read as its own byte array, so its serializer only sees that
                    // item's bytes.
                    entities.Add(serializer.Deserialize(stream.ReadByteArray()));
                }
            }

            return entities;
        }

        /// <summary>
        /// Walks the concatenated blocks and returns the payload of the block with the tag, skipping
        /// the given number of earlier blocks with the same tag; null when there is none.
        /// </summary>
        private static byte[] GetEntityBytes(uint tag, byte[] data, int occurrence)
        {
            using var stream = new MemoryStream(data);
            // Every block is read in full before the next, so blocks with other tags are skipped
            // by their length prefix. An empty buffer returns null at once.
            while (stream.Length > stream.Position)
            {
                var blockTag = stream.ReadUInt32();
                var bytes = stream.ReadByteArray();
                // The counter drops only on a tag match, thanks to the short-circuit, so other
                // tags do not count. With occurrence 1 and blocks [Maps, Laps, Maps], the third
                // block is returned.
                if (blockTag == tag && occurrence-- == 0)
                {
                    return bytes;
                }
            }

            return null;
        }
    }
}
