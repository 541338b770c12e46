/*
 * Turns each kind of session entity into a byte array and back, with one Deserialize and one
 * Serialize method per kind. Maps are split by both scope and shape, so session linear, session
 * bilinear, lap linear and lap bilinear maps each have their own pair of methods.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Encapsulates the functionality to serialize and deserialize the 
    /// principle entities within a <see cref="Session"/>, ie laps, markers,
    /// session data items, lap data items, constants, lap constants, maps and lap maps.
    /// </summary>
    internal interface ISessionEntitiesBinarySerializer
    {
        IList<Lap> DeserializeLaps(byte[] data);
        IList<LapDataItem> DeserializeLapItems(byte[] data);
        IList<SessionDataItem> DeserializeSessionItems(byte[] data);
        IList<Constant> DeserializeConstants(byte[] data);
        IList<LapConstant> DeserializeLapConstants(byte[] data);
        /// <summary>
        /// Linear and bilinear session maps come from separate byte arrays but share the
        /// List&lt;MapBase&gt; return type, so the method called, not the result type, decides how
        /// the bytes are read.
        /// </summary>
        List<MapBase> DeserializeLinearMaps(byte[] data);
        List<LapMapBase> DeserializeLapLinearMaps(byte[] data);
        List<MapBase> DeserializeBilinearMaps(byte[] data);
        List<LapMapBase> DeserializeLapBilinearMaps(byte[] data);
        IList<Marker> DeserializeMarkers(byte[] data);

        /// <summary>
        /// Plain entity lists are serialized from any IEnumerable, while maps take the typed
        /// MapCollection.
        /// </summary>
        byte[] SerializeMarkers(IEnumerable<Marker> markers);

        /// <summary>
        /// Both lap map serializers take the same MapCollection&lt;LapMapBase&gt;, and both session
        /// ones the same MapCollection&lt;MapBase&gt;; only the method chosen selects the linear or
        /// bilinear form.
        /// </summary>
        byte[] SerializeLapLinearMaps(MapCollection<LapMapBase> maps);
        byte[] SerializeLinearMaps(MapCollection<MapBase> maps);
        byte[] SerializeLapBilinearMaps(MapCollection<LapMapBase> maps);
        byte[] SerializeBilinearMaps(MapCollection<MapBase> maps);
        byte[] SerializeLapConstants(IEnumerable<LapConstant> constants);
        byte[] SerializeConstants(IEnumerable<Constant> constants);
        byte[] SerializeLapItems(IEnumerable<LapDataItem> items);
        byte[] SerializeSessionItems(IEnumerable<SessionDataItem> items);
        byte[] SerializeLaps(IEnumerable<Lap> laps);
    }
}
