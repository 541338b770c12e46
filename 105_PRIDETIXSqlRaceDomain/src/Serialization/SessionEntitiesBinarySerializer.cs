/*
 * Packs session entities into tagged binary sections and reads them back. Each Serialize method
 * writes one section: a UInt32 tag followed by a byte array of items built by GetBinary with the
 * matching item serializer. Each Deserialize method takes a buffer of such sections, asks
 * GetEntityBytes for the section whose tag equals a SessionEntities value, and expects it to start
 * with an Int32 item count followed by one byte array per item. All item serializers are picked
 * once in the constructor for a single message version, so one instance reads and writes only that
 * version.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionEntitiesBinarySerializer : ISessionEntitiesBinarySerializer
    {
        /// <summary>
        /// One serializer per entity type, all resolved in the constructor for the same message
        /// version and never replaced afterwards.
        /// </summary>
        private readonly ISerializer<LapDataItem> lapItemsSerializer;
        private readonly ISerializer<SessionDataItem> sessionItemsSerializer;
        private readonly ISerializer<Constant> constantsSerializer;
        private readonly ISerializer<LapConstant> lapConstantsSerializer;
        private readonly ISerializer<Marker> markerSerializer;
        private readonly ISerializer<Lap> lapSerializer;
        private readonly ISerializer<LinearMap> linearMapSerializer;
        private readonly ISerializer<LapLinearMap> lapLinearMapSerializer;
        private readonly ISerializer<BilinearMap> bilinearMapSerializer;
        private readonly ISerializer<LapBilinearMap> lapBilinearMapSerializer;

        public SessionEntitiesBinarySerializer(SerializerSelector serializerSelector)
        {
            // Only MessageVersion is taken from the incoming selector; each field gets a new
            // selector pairing its own MessageEntityType with that version, so every serializer
            // below agrees on the version.
            var version = serializerSelector.MessageVersion;
            lapSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<Lap>>(new SerializerSelector(MessageEntityType.Lap, version));
            lapItemsSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<LapDataItem>>(new SerializerSelector(MessageEntityType.LapDataItem, version));
            sessionItemsSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<SessionDataItem>>(new SerializerSelector(MessageEntityType.SessionDataItem, version));
            constantsSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<Constant>>(new SerializerSelector(MessageEntityType.Constant, version));
            lapConstantsSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<LapConstant>>(new SerializerSelector(MessageEntityType.LapConstant, version));
            markerSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<Marker>>(new SerializerSelector(MessageEntityType.Marker, version));
            linearMapSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<LinearMap>>(new SerializerSelector(MessageEntityType.LinearMap, version));
            lapLinearMapSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<LapLinearMap>>(new SerializerSelector(MessageEntityType.LapLinearMap, version));
            bilinearMapSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<BilinearMap>>(new SerializerSelector(MessageEntityType.BilinearMap, version));
            lapBilinearMapSerializer = MessageSerializerFactory.Factory.GetInstance<ISerializer<LapBilinearMap>>(new SerializerSelector(MessageEntityType.LapBilinearMap, version));
        }

        public IList<Lap> DeserializeLaps(byte[] entitiesData)
        {
            // With no Laps section in the buffer, GetEntityBytes returns null and an empty list
            // comes back rather than null; the same holds for every Deserialize method below.
            var laps = new List<Lap>();
            var bytes = GetEntityBytes(SessionEntities.Laps, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    // The section starts with the item count; each item then follows as its own
                    // byte array, read one by one and handed to the lap serializer. A count of 0
                    // gives an empty list.
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var lap = lapSerializer.Deserialize(itemBytes);
                        laps.Add(lap);
                    }
                }
            }
            return laps;
        }

        public IList<LapDataItem> DeserializeLapItems(byte[] entitiesData)
        {
            var laps = new List<LapDataItem>();
            // Same layout as the lap section, under the LapItems tag.
            var bytes = GetEntityBytes(SessionEntities.LapItems, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var items = lapItemsSerializer.Deserialize(itemBytes);
                        laps.Add(items);
                    }
                }
            }
            return laps;
        }

        public IList<SessionDataItem> DeserializeSessionItems(byte[] entitiesData)
        {
            var items = new List<SessionDataItem>();
            // Items section: Int32 count, then one byte array per SessionDataItem.
            var bytes = GetEntityBytes(SessionEntities.Items, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var sessionitem = sessionItemsSerializer.Deserialize(itemBytes);
                        items.Add(sessionitem);
                    }
                }
            }
            return items;
        }

        public IList<Constant> DeserializeConstants(byte[] entitiesData)
        {
            var constants = new List<Constant>();
            // Session-level constants, read from the Constants tag.
            var bytes = GetEntityBytes(SessionEntities.Constants, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var constant = constantsSerializer.Deserialize(itemBytes);
                        constants.Add(constant);
                    }
                }
            }
            return constants;
        }

        public IList<LapConstant> DeserializeLapConstants(byte[] entitiesData)
        {
            var constants = new List<LapConstant>();
            // Lap constants have their own tag, separate from the Constants section read above.
            var bytes = GetEntityBytes(SessionEntities.LapConstants, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var constant = lapConstantsSerializer.Deserialize(itemBytes);
                        constants.Add(constant);
                    }
                }
            }
            return constants;
        }

        public List<MapBase> DeserializeLinearMaps(byte[] entitiesData)
        {
            var maps = new List<MapBase>();
            // Items in the Maps section are decoded with the linear map serializer and returned as
            // MapBase.
            var bytes = GetEntityBytes(SessionEntities.Maps, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var map = linearMapSerializer.Deserialize(itemBytes);
                        maps.Add(map);
                    }
                }
            }
            return maps;
        }

        public List<MapBase> DeserializeBilinearMaps(byte[] entitiesData)
        {
            var maps = new List<MapBase>();
            // Reads the Maps tag as well, but decodes each item with the bilinear map serializer.
            var bytes = GetEntityBytes(SessionEntities.Maps, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var map = bilinearMapSerializer.Deserialize(itemBytes);
                        maps.Add(map);
                    }
                }
            }
            return maps;
        }

        public List<LapMapBase> DeserializeLapLinearMaps(byte[] entitiesData)
        {
            var maps = new List<LapMapBase>();
            // Lap maps come from the LapMaps section and are returned as LapMapBase, decoded here
            // with the lap linear map serializer.
            var bytes = GetEntityBytes(SessionEntities.LapMaps, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var map = lapLinearMapSerializer.Deserialize(itemBytes);
                        maps.Add(map);
                    }
                }
            }
            return maps;
        }

        public List<LapMapBase> DeserializeLapBilinearMaps(byte[] entitiesData)
        {
            var maps = new List<LapMapBase>();
            var bytes = GetEntityBytes(SessionEntities.LapMaps, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var map = lapBilinearMapSerializer.Deserialize(itemBytes);
                        maps.Add(map);
                    }
                }
            }
            return maps;
        }

        public IList<Marker> DeserializeMarkers(byte[] entitiesData)
        {
            var markers = new List<Marker>();
            // Markers section, decoded item by item with the marker serializer.
            var bytes = GetEntityBytes(SessionEntities.Markers, entitiesData);
            if (bytes != null)
            {
                using (var ms = new MemoryStream(bytes))
                {
                    var count = ms.ReadInt32();
                    for (var entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        var itemBytes = ms.ReadByteArray();
                        var marker = markerSerializer.Deserialize(itemBytes);
                        markers.Add(marker);
                    }
                }
            }
            return markers;
        }

        public byte[] SerializeMarkers(IEnumerable<Marker> markers)
        {
            using (var ms = new MemoryStream())
            {
                // The tag written first is read back by GetEntityBytes as a SessionEntities value;
                // the GetBinary bytes follow as one byte array, so a Deserialize method can read
                // this section back only if GetBinary's output starts with the Int32 item count it
                // expects.
                ms.WriteUInt32(1u);
                var binaryMarkers = markers.GetBinary(markerSerializer);
                ms.WriteByteArray(binaryMarkers);
                // ToArray copies the stream's contents into a new array, so the result stays valid
                // after the using block disposes the stream.
                return ms.ToArray();
            }
        }

        public byte[] SerializeLapLinearMaps(MapCollection<LapMapBase> maps)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteUInt32(1024u);
                // Where keeps only LapLinearMap instances, so in a collection of two linear and
                // one bilinear lap map only the two linear ones are written; Select then casts
                // them so the typed serializer can take them.
                var linearMaps = maps.Where(x => x is LapLinearMap).Select(x => x as LapLinearMap);
                var binary = linearMaps.GetBinary(lapLinearMapSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeLapBilinearMaps(MapCollection<LapMapBase> maps)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteUInt32(1024u);
                // Mirror of the lap linear case: only LapBilinearMap entries pass the filter, and
                // the tag written is the same value as for lap linear maps.
                var bilinearMaps = maps.Where(x => x is LapBilinearMap).Select(x => x as LapBilinearMap);
                var binary = bilinearMaps.GetBinary(lapBilinearMapSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeLinearMaps(MapCollection<MapBase> maps)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteUInt32(128u);
                // Only LinearMap entries are written; bilinear maps in the same collection are
                // left for SerializeBilinearMaps, which filters the other way.
                var linearMaps = maps.Where(x => x is LinearMap).Select(x => x as LinearMap);
                var binary = linearMaps.GetBinary(linearMapSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeBilinearMaps(MapCollection<MapBase> maps)
        {
            using (var ms = new MemoryStream())
            {
                // Same tag value as SerializeLinearMaps, with only BilinearMap entries kept.
                ms.WriteUInt32(128u);
                var bilinearMaps = maps.Where(x => x is BilinearMap).Select(x => x as BilinearMap);
                var binary = bilinearMaps.GetBinary(bilinearMapSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeLapConstants(IEnumerable<LapConstant> constants)
        {
            using (var ms = new MemoryStream())
            {
                // Lap constants get their own tag, distinct from the one SerializeConstants
                // writes.
                ms.WriteUInt32(512u);
                var binary = constants.GetBinary(lapConstantsSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeConstants(IEnumerable<Constant> constants)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteUInt32(2u);
                var binary = constants.GetBinary(constantsSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeLapItems(IEnumerable<LapDataItem> items)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteUInt32(256u);
                var binary = items.GetBinary(lapItemsSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeSessionItems(IEnumerable<SessionDataItem> items)
        {
            using (var ms = new MemoryStream())
            {
                ms.WriteUInt32(32u);
                var binary = items.GetBinary(sessionItemsSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        public byte[] SerializeLaps(IEnumerable<Lap> laps)
        {
            using (var ms = new MemoryStream())
            {
                // Every Serialize method returns exactly one section; the Deserialize methods walk
                // a buffer of several such sections placed one after another.
                ms.WriteUInt32(64u);
                var binary = laps.GetBinary(lapSerializer);
                ms.WriteByteArray(binary);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Walks the buffer section by section: read the UInt32 tag, read the following byte array,
        /// and return it if the tag matches; otherwise reading the array has already moved past
        /// that section, so the loop lands on the next tag. Example: for a buffer holding a Markers
        /// section then a Laps section, asking for Laps reads and drops the marker bytes first,
        /// then returns the lap bytes. Only the first matching section is returned; an empty buffer
        /// or no match gives null.
        /// </summary>
        private byte[] GetEntityBytes(SessionEntities entityType, byte[] data)
        {
            // A null data array makes the MemoryStream constructor throw ArgumentNullException, so
            // callers have to pass at least an empty array.
            using (var ms = new MemoryStream(data))
            {
                // The loop ends once Position reaches Length, meaning every section was read
                // without a match.
                while (ms.Length > ms.Position)
                {
                    var entityTypeByte = (SessionEntities)ms.ReadUInt32();
                    var bytes = ms.ReadByteArray();
                    if (entityTypeByte == entityType)
                    {
                        return bytes;
                    }
                }
            }
            return null;
        }
    }
}
