/*
 * Paired byte-array conversions for a session's entities: laps, lap and session data items,
 * constants and lap constants, linear and bilinear maps with their lap variants, markers, and
 * unlock-list checksums keyed by uint. Serialize methods accept any IEnumerable, while Deserialize
 * methods return lists, or a ConcurrentDictionary for the checksums.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISessionEntitiesSerializer
    {
        IList<Lap> DeserializeLaps(byte[] data);
        IList<LapDataItem> DeserializeLapItems(byte[] data);
        IList<SessionDataItem> DeserializeSessionItems(byte[] data);
        IList<Constant> DeserializeConstants(byte[] data);
        IList<LapConstant> DeserializeLapConstants(byte[] data);
        /// <summary>
        /// Linear and bilinear maps both come back as List&lt;MapBase&gt;, so the caller must call
        /// the method that matches how the bytes were written.
        /// </summary>
        List<MapBase> DeserializeLinearMaps(byte[] data);
        List<LapMapBase> DeserializeLapLinearMaps(byte[] data);
        List<MapBase> DeserializeBilinearMaps(byte[] data);
        List<LapMapBase> DeserializeLapBilinearMaps(byte[] data);
        IList<Marker> DeserializeMarkers(byte[] data);
        ConcurrentDictionary<uint, string> DeserializeUnlockListChecksums(byte[] data);

        byte[] SerializeMarkers(IEnumerable<Marker> markers);
        byte[] SerializeLapLinearMaps(IEnumerable<LapMapBase> maps);
        byte[] SerializeLinearMaps(IEnumerable<MapBase> maps);
        byte[] SerializeLapBilinearMaps(IEnumerable<LapMapBase> maps);
        byte[] SerializeBilinearMaps(IEnumerable<MapBase> maps);
        byte[] SerializeLapConstants(IEnumerable<LapConstant> constants);
        byte[] SerializeConstants(IEnumerable<Constant> constants);
        byte[] SerializeLapItems(IEnumerable<LapDataItem> items);
        byte[] SerializeSessionItems(IEnumerable<SessionDataItem> items);
        byte[] SerializeLaps(IEnumerable<Lap> laps);
        byte[] SerializeUnlockListChecksums(ConcurrentDictionary<uint, string> unlockListChecksums);
    }
}
