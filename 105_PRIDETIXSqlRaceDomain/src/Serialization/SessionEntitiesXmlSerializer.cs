/*
 * Converts a session's laps, lap items, session items, constants, lap constants, markers and maps
 * between objects and XElement form. The constructor asks SerializerFactory for one IXmlSerializer
 * per entity type, all for the same serializationVersion, so every read and write on an instance
 * uses that version's format. Each Deserialize method selects child elements with MatchingElements
 * by a type name and a shorter name, converts them one by one and returns a new list; each
 * Serialize method passes the items and the matching serializer to GetXml. Maps differ: reading
 * picks a concrete class from the element's type attribute, and writing lets the MapCollection
 * build its own XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionEntitiesXmlSerializer : ISessionEntitiesXmlSerializer
    {
        /// <summary>
        /// Readonly and set only in the constructor, so an instance can't be switched to another
        /// version's serializers later.
        /// </summary>
        private readonly IXmlSerializer<LapDataItem> lapItemsSerializer;
        private readonly IXmlSerializer<SessionDataItem> sessionItemsSerializer;
        private readonly IXmlSerializer<Constant> constantsSerializer;
        private readonly IXmlSerializer<LapConstant> lapConstantsSerializer;
        private readonly IXmlSerializer<Marker> markerSerializer;
        private readonly IXmlSerializer<Lap> lapSerializer;

        public SessionEntitiesXmlSerializer(Version serializationVersion)
        {
            lapSerializer = SerializerFactory.GetInstance<IXmlSerializer<Lap>>(serializationVersion);
            lapItemsSerializer = SerializerFactory.GetInstance<IXmlSerializer<LapDataItem>>(serializationVersion); ;
            sessionItemsSerializer = SerializerFactory.GetInstance<IXmlSerializer<SessionDataItem>>(serializationVersion); ;
            constantsSerializer = SerializerFactory.GetInstance<IXmlSerializer<Constant>>(serializationVersion);
            lapConstantsSerializer = SerializerFactory.GetInstance<IXmlSerializer<LapConstant>>(serializationVersion); ;
            markerSerializer = SerializerFactory.GetInstance<IXmlSerializer<Marker>>(serializationVersion);
        }

        /// <summary>
        /// ToList runs the Select at once, so every matched element is deserialized inside this
        /// call rather than when the list is read.
        /// </summary>
        public IList<Lap> DeserializeLaps(XElement sessionXml)
        {
            return sessionXml.MatchingElements("Lap", "lap").Select(element => lapSerializer.Deserialize(element)).ToList();
        }

        public IList<LapDataItem> DeserializeLapItems(XElement sessionXml)
        {
            return sessionXml.MatchingElements("LapDataItem", "lapItem")
                    .Select((element) => lapItemsSerializer.Deserialize(element))
                    .ToList();
        }

        public IList<SessionDataItem> DeserializeSessionItems(XElement sessionXml)
        {
            return sessionXml.MatchingElements("SessionDataItem", "sessionItem")
                .Select((element) => sessionItemsSerializer.Deserialize(element))
                .ToList();
        }

        public IList<Constant> DeserializeConstants(XElement sessionXml)
        {
            return sessionXml.MatchingElements("Constant", "constant")
                    .Select((element) => constantsSerializer.Deserialize(element))
                    .ToList();
        }

        /// <summary>
        /// Takes any parent element, not only the session element, and looks up lap constants
        /// beneath it the same way.
        /// </summary>
        public IList<LapConstant> DeserializeLapConstants(XElement element)
        {
            return element.MatchingElements("LapConstant", "lapConstant")
                    .Select(constantElement => lapConstantsSerializer.Deserialize(constantElement))
                    .ToList();
        }

        /// <summary>
        /// Each matched element yields one entry even when its type is unknown, so the list can
        /// hold nulls; for type attributes LinearMap, BilinearMap and LapLinearMap the result is a
        /// LinearMap, a BilinearMap and null.
        /// </summary>
        public IList<MapBase> DeserializeMaps(XElement sessionXml)
        {
            return sessionXml.MatchingElements("MapBase", "map").Select((element) => CreateMapFromXml(element)).ToList();
        }

        public IList<LapMapBase> DeserializeLapMaps(XElement sessionXml)
        {
            return sessionXml.MatchingElements("LapMapBase", "map").Select((element) => CreateLapMapsFromXml(element)).ToList();
        }

        public IList<Marker> DeserializeMarkers(XElement sessionXml)
        {
            return sessionXml.MatchingElements("Marker", "marker").Select((element) => markerSerializer.Deserialize(element)).ToList();
        }

        /// <summary>
        /// The switch compares the type attribute exactly and case-sensitively, so only
        /// LapBilinearMap and LapLinearMap give an object; any other value, including the
        /// session-level map names, returns null.
        /// </summary>
        private static LapMapBase CreateLapMapsFromXml(XElement element)
        {
            string className = element.AttributeStringValue("type");
            switch (className)
            {
                case "LapBilinearMap":
                    return LapBilinearMap.CreateFromXml(element);
                case "LapLinearMap":
                    return LapLinearMap.CreateFromXml(element);
            }
            return null;
        }

        private static MapBase CreateMapFromXml(XElement element)
        {
            string className = element.AttributeStringValue("type");

            switch (className)
            {
                case "BilinearMap":
                    return BilinearMap.CreateFromXml(element);
                case "LinearMap":
                    return LinearMap.CreateFromXml(element);
            }
            return null;
        }

        public XElement SerializeMarkers(IEnumerable<Marker> markers)
        {
           return markers.GetXml(markerSerializer);
        }

        /// <summary>
        /// Maps write themselves through the collection's GetXml with no per-type serializer,
        /// unlike reading, which dispatches on the type attribute.
        /// </summary>
        public XElement SerializeLapMaps(MapCollection<LapMapBase> maps)
        {
            return maps.GetXml();
        }

        public XElement SerializeMaps(MapCollection<MapBase> maps)
        {
            return maps.GetXml();
        }

        public XElement SerializeLapConstants(IEnumerable<LapConstant> constants)
        {
            return constants.GetXml(lapConstantsSerializer);
        }

        public XElement SerializeConstants(IEnumerable<Constant> constants)
        {
            return constants.GetXml(constantsSerializer);
        }

        public XElement SerializeLapItems(IEnumerable<LapDataItem> items)
        {
            return items.GetXml(lapItemsSerializer);
        }

        public XElement SerializeSessionItems(IEnumerable<SessionDataItem> items)
        {
            return items.GetXml(sessionItemsSerializer);
        }

        public XElement SerializeLaps(IEnumerable<Lap> laps)
        {
            return laps.GetXml(lapSerializer);
        }
    }
}
