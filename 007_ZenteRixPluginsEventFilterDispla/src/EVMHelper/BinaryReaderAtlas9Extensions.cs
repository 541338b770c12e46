/*
 * Reads a versioned table from a BinaryReader that maps 16-bit ids to lists of ASCII strings,
 * reading each string through ReadMfcCString. A failed version or count check throws and leaves
 * the reader part-way through the data.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenteRix.Plugins.EventFilterDisplay.EVMHelper
{
    public static class BinaryReaderAtlas9Extensions
    {
        private const uint IdObjectIdSetCurrentVersion = 1;
        public static IReadOnlyDictionary<ushort, IReadOnlyList<string>> ReadAtlas9IdMaps(this BinaryReader br)
        {
            var version = br.ReadUInt32();
            if (version != IdObjectIdSetCurrentVersion)
            {
                throw new Exception("Unable to deserialize CTIdObjectIdSet - unrecognized version");
            }

            // A negative entry count is rejected, and zero yields an empty dictionary.
            var count = br.ReadInt32();
            if (count < 0)
            {
                throw new Exception("Unable to deserialize CTIdObjectIdSet - invalid count");
            }

            var idsToObjecIdSets = new Dictionary<UInt16, IReadOnlyList<string>>();
            for (var i = 0; i < count; i++)
            {
                var id = br.ReadUInt16();
                // Each entry is a UInt16 id, then an Int32 string count, then that many strings,
                // all little-endian.
                var idCount = br.ReadInt32();
                if (idCount < 0)
                {
                    throw new Exception("Unable to deserialize CTIdObjectIdSet - invalid count");
                }

                var idSet = new List<string>();
                for (var j = 0; j < idCount; j++)
                {
                    var eventId = br.ReadMfcCString();
                    idSet.Add(eventId);
                }
                // A repeated id replaces the earlier list, so the last occurrence wins.
                idsToObjecIdSets[id] = idSet;
            }

            return idsToObjecIdSets;
        }
    }
}
