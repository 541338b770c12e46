using System.Collections.Generic;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Encapsulates the functionality to serialize and deserialize the 
    /// principle entities within a <see cref="Session"/>, ie laps, markers,
    /// session data items, lap data items, constants, lap constants, maps and lap maps.
    /// </summary>
    internal interface ISessionEntitiesXmlSerializer
    {
        /// <summary>
        /// Each method reads its own entities from the session element passed in.
        /// </summary>
        IList<Lap> DeserializeLaps(XElement sessionXml);
        IList<LapDataItem> DeserializeLapItems(XElement sessionXml);
        IList<SessionDataItem> DeserializeSessionItems(XElement sessionXml);
        IList<Constant> DeserializeConstants(XElement sessionXml);
        IList<LapConstant> DeserializeLapConstants(XElement element);
        /// <summary>
        /// The XML form handles all map kinds in one call, unlike the binary form.
        /// </summary>
        IList<MapBase> DeserializeMaps(XElement sessionXml);
        IList<LapMapBase> DeserializeLapMaps(XElement sessionXml);
        IList<Marker> DeserializeMarkers(XElement sessionXml);

        /// <summary>
        /// Each serializer returns one element, which the matching deserializer reads back.
        /// </summary>
        XElement SerializeMarkers(IEnumerable<Marker> markers);
        XElement SerializeLapMaps(MapCollection<LapMapBase> maps);
        XElement SerializeMaps(MapCollection<MapBase> maps);
        XElement SerializeLapConstants(IEnumerable<LapConstant> constants);
        XElement SerializeConstants(IEnumerable<Constant> constants);
        XElement SerializeLapItems(IEnumerable<LapDataItem> items);
        XElement SerializeSessionItems(IEnumerable<SessionDataItem> items);
        XElement SerializeLaps(IEnumerable<Lap> laps);
    }
}
