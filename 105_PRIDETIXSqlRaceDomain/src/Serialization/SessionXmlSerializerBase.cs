/*
 * Converts a session's application groups, parameter groups, parameters, channels, conversions and
 * optional entities to and from XML. Each piece goes through a serializer that SerializerFactory
 * supplies for a version. Serialize builds a root element from the basic session information and
 * appends one child section per kind of data. The protected Create...FromXml helpers read those
 * sections back into lists, and DeserializeEntities adds the entities picked by SessionEntities
 * flags into an existing Session. Writing uses the version parsed from the session's
 * MinimumVersionToRead; reading uses the version the caller passes in.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Common;

#endregion

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Class that is responsible for serializing sessions to XML format and deserializing
    /// XML to sessions.  
    /// </summary>
    /// <remarks>This is a class designed for OCS consumption.</remarks>
    internal class SessionXmlSerializerBase
    {
        /// <summary>
        /// Collates the RDA details.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="virtualParameters">The virtual parameters.</param>
        /// <returns>
        /// Each group of non-RDA parameter identifiers keyed by application name.
        /// </returns>
        internal static Dictionary<string, List<string>> CollateRdaDetails(IList<ParameterBase> parameters, IList<ParameterBase> virtualParameters)
        {
            // Keeps only parameters whose RDA flag is false and pairs each one's application name
            // with its identifier; RDA parameters play no part in the result.
            var nonRdaParameters =
                from parameter in parameters
                where !parameter.RDA
                select new KeyValuePair<string, string>(parameter.ApplicationName, parameter.Identifier);
            var nonRdaVirtualParameters =
                from parameter in virtualParameters
                where !parameter.RDA
                select new KeyValuePair<string, string>(parameter.ApplicationName, parameter.Identifier);

            // Concat keeps regular parameters ahead of virtual ones, so in each application's list
            // the regular identifiers come first, in their input order.
            var combinedParameters = nonRdaParameters.Concat(nonRdaVirtualParameters);

            // Example: regular A (app "X", RDA false), regular B (app "X", RDA true) and virtual C
            // (app "Y", RDA false) give {"X": ["A"], "Y": ["C"]}. Duplicate identifiers are kept
            // as they are, and empty inputs give an empty dictionary.
            var results = new Dictionary<string, List<String>>();
            foreach (var combinedParameter in combinedParameters)
            {
                List<String> identifiers;
                // TryGetValue hands back the list already stored, so a repeated application name
                // appends to it instead of replacing it.
                if (results.TryGetValue(combinedParameter.Key, out identifiers))
                {
                    identifiers.Add(combinedParameter.Value);
                }
                else
                {
                    results[combinedParameter.Key] = new List<string> {combinedParameter.Value};
                }
            }

            return results;
        }

        /// <summary>
        /// Reads the "applicationGroup" children of the "ApplicationGroups" section with the
        /// versioned serializer and skips any group that deserializes to null.
        /// </summary>
        protected IList<ApplicationGroup> CreateApplicationGroupsFromXml(XElement element, Version serializationVersion)
        {
            var applicationGroupSerializer = SerializerFactory.GetInstance<IXmlSerializer<ApplicationGroup>>(serializationVersion);
            var retVal = new List<ApplicationGroup>();
            foreach (var applicationGroup in element.MatchingElements("ApplicationGroups", "applicationGroup"))
            {
                var grp = applicationGroupSerializer.Deserialize(applicationGroup);
                if (grp != null)
                {
                    retVal.Add(grp);                    
                }
            }
            return retVal;
        }

        /// <summary>
        /// Flat reader: only the elements that MatchingElements returns are read, and this method
        /// searches no further inside them.
        /// </summary>
        protected IList<ParameterGroup> CreateParameterGroupsFromXml(XElement element, Version serializationVersion)
        {
            var parameterGroupSerializer = SerializerFactory.GetInstance<IXmlSerializer<ParameterGroup>>(serializationVersion);
            var retVal = new List<ParameterGroup>();
            foreach (var parameterGroup in element.MatchingElements("ParameterGroups", "parameterGroup"))
            {
                var grp = parameterGroupSerializer.Deserialize(parameterGroup);
                if (grp != null)
                {
                    retVal.Add(grp);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Recursive reader: after deserializing a group, it searches that same group element for
        /// containers with the same names, so nested groups come out in depth-first order with each
        /// parent before its descendants. Example: group P holding a container with group C, which
        /// holds D, gives [P, C, D].
        /// </summary>
        protected IList<ParameterGroup> CreateParameterGroupsFromXml(XElement sessionXml, string groupsElementName, string groupElementName, Version serializationVersion)
        {
            var parameterGroupSerializer = SerializerFactory.GetInstance<IXmlSerializer<ParameterGroup>>(serializationVersion);
            var retVal = new List<ParameterGroup>();
            foreach (var parameterGroup in sessionXml.MatchingElements(groupsElementName, groupElementName))
            {
                var grp = parameterGroupSerializer.Deserialize(parameterGroup);
                if (grp != null)
                {
                    retVal.Add(grp);
                }
                // The recursion stops at a group element with no matching container inside it. A
                // nested group's children are still searched even when its parent deserialized to
                // null.
                retVal.AddRange(CreateParameterGroupsFromXml(parameterGroup, groupsElementName, groupElementName, serializationVersion));
            }
            return retVal;
        }

        /// <summary>
        /// Every "event" element's result is added as the serializer returns it, without the null
        /// filtering that the group readers apply.
        /// </summary>
        private IList<Event> CreateEventsFromXml(XElement sessionXml, Version serializationVersion)
        {
            var retVal = new List<Event>();
            var eventserializer = SerializerFactory.GetInstance<IXmlSerializer<Event>>(serializationVersion);
            foreach (var spEvent in sessionXml.MatchingElements("Event", "event"))
            {
                retVal.Add(eventserializer.Deserialize(spEvent));
            }
            return retVal;
        }

        protected IList<EventDefinition> CreateEventDefinitionsFromXml(XElement sessionXml, Version serializationVersion)
        {
            var retVal = new List<EventDefinition>();
            var eventDefinitionserializer = SerializerFactory.GetInstance<IXmlSerializer<EventDefinition>>(serializationVersion);
            foreach (var spEventDef in sessionXml.MatchingElements("EventDefinition", "eventDefinition"))
            {
                retVal.Add(eventDefinitionserializer.Deserialize(spEventDef));
            }

            return retVal;
        }

        /// <summary>
        /// Error definitions are built by ErrorDefinition.CreateFromXml instead of a factory
        /// serializer, so this reader takes no version.
        /// </summary>
        protected IList<ErrorDefinition> CreateErrorDefinitionsFromXml(XElement sessionXml)
        {
            var retVal = new List<ErrorDefinition>();

            foreach (var error in sessionXml.MatchingElements("ErrorDefinition", "errorDefinition"))
            {
                retVal.Add(ErrorDefinition.CreateFromXml(error));
            }

            return retVal;
        }


        /// <summary>
        /// Parameters and virtual parameters share the "parameterBase" elements under "Parameters",
        /// and the "type" attribute separates them. This reader keeps only elements typed
        /// "Parameter" and skips every other type value.
        /// </summary>
        protected IList<ParameterBase> CreateParametersFromSessionXml(XElement sessionXml, Version serializationVersion)
        {
            var serializer = SerializerFactory.GetInstance<IXmlSerializer<Parameter>>(serializationVersion);
            var retVal = new List<ParameterBase>();

            var elementsToSerialize = from x in sessionXml.MatchingElements("Parameters", "parameterBase")
                                      where x.AttributeStringValue("type") == "Parameter"
                                      select x;

            foreach (var element in elementsToSerialize)
            {
                var param = serializer.Deserialize(element);
                retVal.Add(param);
            }

            return retVal;
        }

        /// <summary>
        /// Uses the "Channels"/"channel" names, which are the names Serialize writes.
        /// </summary>
        protected IList<Channel> CreateChannelsFromSessionXml(XElement element, Version serializationVersion)
        {
            return CreateChannelsFromSessionXml(element, "Channels", "channel", serializationVersion);
        }

        protected IList<Channel> CreateChannelsFromSessionXml(XElement element, string groupsElementName, string groupElementName, Version serializationVersion)
        {
            var retVal = new List<Channel>();
            var channelSerializer = SerializerFactory.GetInstance<IXmlSerializer<Channel>>(serializationVersion);

            // Each channel element is added as deserialized, in document order.
            foreach (var channelElement in element.MatchingElements(groupsElementName, groupElementName))
            {
                var channel = channelSerializer.Deserialize(channelElement);
                retVal.Add(channel);
            }
            return retVal;
        }

        /// <summary>
        /// Counterpart of the parameter reader: it keeps only the "parameterBase" elements whose
        /// type is "VirtualParameter".
        /// </summary>
        protected IList<ParameterBase> CreateVirtualParametersFromSessionXml(XElement sessionXml, Version serializationVersion)
        {
            var serializer = SerializerFactory.GetInstance<IXmlSerializer<VirtualParameter>>(serializationVersion);

            var retVal = new List<ParameterBase>();

            var elementsToSerialize = from x in sessionXml.MatchingElements("Parameters", "parameterBase")
                                      where x.AttributeStringValue("type") == "VirtualParameter"
                                      select x;

            foreach (var element in elementsToSerialize)
            {
                var param = serializer.Deserialize(element);

                retVal.Add(param);
            }

            return retVal;
        }


        /// <summary>
        /// Splits the "conversionFunction" elements by their "type" attribute and deserializes each
        /// kind with its own serializer. The result is grouped as rational, table, text, then
        /// formula, whatever order the document uses, and elements with any other type value are
        /// dropped.
        /// </summary>
        protected IList<ConversionBase> CreateConversionsFromSessionXml(
            XElement sessionXml, Version versionForSerializing)
        {
            var conversions = new List<ConversionBase>();

            // These queries are deferred, so each foreach below enumerates the section again when
            // it runs.
            var rationalConversions = from x in sessionXml.MatchingElements("ConversionBase", "conversionFunction")
                                      where x.AttributeStringValue("type") == "RationalConversion"
                                      select x;

            var tableConversions = from x in sessionXml.MatchingElements("ConversionBase", "conversionFunction")
                                   where x.AttributeStringValue("type") == "TableConversion"
                                   select x;

            var textConversion = from x in sessionXml.MatchingElements("ConversionBase", "conversionFunction")
                                 where x.AttributeStringValue("type") == "TextConversion"
                                 select x;

            var formulaConversion = from x in sessionXml.MatchingElements("ConversionBase", "conversionFunction")
                                    where x.AttributeStringValue("type") == "FormulaConversion"
                                    select x;

            foreach (var element in rationalConversions)
            {
                conversions.Add(CreateConversionFromXml<RationalConversion>(element, versionForSerializing));
            }

            foreach (var element in tableConversions)
            {
                conversions.Add(CreateConversionFromXml<TableConversion>(element, versionForSerializing));
            }

            foreach (var element in textConversion)
            {
                conversions.Add(CreateConversionFromXml<TextConversion>(element, versionForSerializing));
            }

            foreach (var element in formulaConversion)
            {
                conversions.Add(CreateConversionFromXml<FormulaConversion>(element, versionForSerializing));
            }

            return conversions;
        }

        /// <summary>
        /// Gets the serializer for the concrete conversion type T on each call, so every conversion
        /// kind is read with its own versioned serializer.
        /// </summary>
        private static T CreateConversionFromXml<T>(XElement element, Version versionForSerializing) where T : ConversionBase
        {
            var serializer = SerializerFactory.GetInstance<IXmlSerializer<T>>(versionForSerializing);
            var param = serializer.Deserialize(element);

            return param;
        }

        /// <summary>
        /// Flattens every parameter group of every application group into one list, which Serialize
        /// writes as a single flat "ParameterGroups" section.
        /// </summary>
        private List<ParameterGroup> GetAllParameterGroups(IEnumerable<ApplicationGroup> applicationGroups)
        {
            var retVal = new List<ParameterGroup>();

            foreach (var app in applicationGroups)
            {
                AddGroupsToAllGroups(retVal, app.InternalParameterGroups);
            }

            return retVal;
        }

        /// <summary>
        /// Adds each group before recursing into its SubGroups, giving pre-order. Example: an
        /// application with G1 (subgroups G1a, G1b) and then G2 gives [G1, G1a, G1b, G2].
        /// </summary>
        private static void AddGroupsToAllGroups(ICollection<ParameterGroup> allGroups, IEnumerable<ParameterGroup> parameterGroups)
        {
            foreach (var group in parameterGroups)
            {
                allGroups.Add(group);
                AddGroupsToAllGroups(allGroups, group.SubGroups);
            }
        }

        /// <summary>
        /// Each flag is tested with a bitwise AND, so any combination of SessionEntities can be
        /// asked for in one call. Deserialized items are appended to the collections already on the
        /// session rather than replacing them. No EventDefinitions or ErrorDefinitions flag is
        /// handled here; those sections have their own Create...FromXml readers above.
        /// </summary>
        public void DeserializeEntities(Session session, XElement sessionXml, SessionEntities entitiesRequested, Version serializationVersion)
        {
            var sessionEntities = SerializerFactory.GetInstance<ISessionEntitiesXmlSerializer>(serializationVersion);

            // Constants cover both the session-level collection and the lap-level collection under
            // session.Laps.
            if ((entitiesRequested & SessionEntities.Constants) != 0)
            {
                var constants = sessionEntities.DeserializeConstants(sessionXml);
                constants.ForEach(x => session.Constants.Add(x));

                var lapConstants = sessionEntities.DeserializeLapConstants(sessionXml);
                lapConstants.ForEach(x => session.Laps.Constants.Add(x));
            }

            // Items likewise fill both the session's items and the laps' LapItems.
            if ((entitiesRequested & SessionEntities.Items) != 0)
            {
                var items = sessionEntities.DeserializeSessionItems(sessionXml);
                items.ForEach(x => session.Items.Add(x));

                var lapItems = sessionEntities.DeserializeLapItems(sessionXml);
                lapItems.ForEach(x => session.Laps.LapItems.Add(x));
            }

            if ((entitiesRequested & SessionEntities.Laps) != 0)
            {
                var laps = sessionEntities.DeserializeLaps(sessionXml);
                laps.ForEach(x => session.Laps.Add(x));
            }

            // Maps fill both session.Maps and session.Laps.Maps.
            if ((entitiesRequested & SessionEntities.Maps) != 0)
            {
                var maps = sessionEntities.DeserializeMaps(sessionXml);
                maps.ForEach(x => session.Maps.Add(x));

                var lapMaps = sessionEntities.DeserializeLapMaps(sessionXml);
                lapMaps.ForEach(x => session.Laps.Maps.Add(x));
            }

            if ((entitiesRequested & SessionEntities.Markers) != 0)
            {
                var markers = sessionEntities.DeserializeMarkers(sessionXml);
                markers.ForEach(x => session.Markers.Add(x));
            }

            // Events are not added as objects. Each deserialized event is replayed through
            // AddEventData using its definition key, group name, timestamp, raw data, editable
            // flag and status text.
            if ((entitiesRequested & SessionEntities.Events) != 0)
            {
                var events = CreateEventsFromXml(sessionXml, serializationVersion);
                events.ForEach(item => session.Events.AddEventData(item.EventDefinitionKey, item.GroupName,
                                                                   item.TimeStamp, item.RawData, item.IsEditable,item.StatusText));
            }
        }

        /// <summary>
        /// Builds the root element from the basic session information, using the factory's default
        /// serializer for it, then appends the sections in a fixed order. The Version constructor
        /// throws if MinimumVersionToRead is not a valid version string.
        /// </summary>
        public XElement Serialize(Session session, List<string> parameterSubSet, SessionEntities entitiesRequested)
        {
            var basicSessionInformationSerializer = SerializerFactory.GetInstance<IXmlSerializer<BasicSessionInformation>>();
            var retVal = basicSessionInformationSerializer.Serialize(new BasicSessionInformation(session));
              
            var versionNumber = new Version(session.MinimumVersionToRead);

            var parameterSerializer = SerializerFactory.GetInstance<IXmlSerializer<Parameter>>(versionNumber);
            var virtualParameterSerializer = SerializerFactory.GetInstance<IXmlSerializer<VirtualParameter>>(versionNumber);

            var channelSerializer = SerializerFactory.GetInstance<IXmlSerializer<Channel>>(versionNumber);

            var applicationSerializer = SerializerFactory.GetInstance<IXmlSerializer<ApplicationGroup>>(versionNumber);
            var parameterGroupSerializer = SerializerFactory.GetInstance<IXmlSerializer<ParameterGroup>>(versionNumber);

            var eventSerializer = SerializerFactory.GetInstance<IXmlSerializer<Event>>(versionNumber);

            var sessionEntities = SerializerFactory.GetInstance<ISessionEntitiesXmlSerializer>(versionNumber);

            // The application group, parameter group, parameter and channel sections are left out
            // when their source collection is empty.
            if (session.ApplicationGroups.Count > 0)
            {
                var applicationGroupsElement = new XElement("ApplicationGroups");
                foreach (var applicationGroup in session.ApplicationGroups)
                {
                    applicationGroupsElement.Add(applicationSerializer.Serialize(applicationGroup));
                }
                retVal.Add(applicationGroupsElement);
            }

            // Groups nested under other groups are written next to their parents in this flat
            // section, in the pre-order that GetAllParameterGroups produces.
            var allGroups = GetAllParameterGroups(session.ApplicationGroups);

            if (allGroups.Count > 0)
            {
                var parameterGroupsElement = new XElement("ParameterGroups");
                foreach (var parameterGroup in allGroups)
                {
                    parameterGroupsElement.Add(parameterGroupSerializer.Serialize(parameterGroup));
                }
                retVal.Add(parameterGroupsElement);
            }

            // The "Parameters" element is written whenever the session has parameters, even if the
            // subset filter lets none of them through.
            if (session.SessionParameters.Count > 0)
            {
                var parametersToSave = new XElement("Parameters");

                foreach (var param in session.SessionParameters.Values)
                {
                    // An empty subset means every parameter is written. Otherwise only identifiers
                    // found in the list (by ordinary string equality) are written.
                    if (parameterSubSet.Count == 0 || parameterSubSet.Contains(param.Identifier))
                    {
                        // When TeamId is 0xFFFF, the RDA flag is cleared on the session's own
                        // parameter object, not only in the output, so the change remains after
                        // serialization.
                        if (session.TeamId == 0xFFFF)
                        {
                            param.RDA = false;
                        }
                        // Any value that is not a Parameter goes to the virtual parameter
                        // serializer, after an `as` cast to VirtualParameter.
                        if (param is Parameter)
                        {
                            parametersToSave.Add(parameterSerializer.Serialize(param as Parameter));
                        }
                        else
                        {
                            parametersToSave.Add(virtualParameterSerializer.Serialize(param as VirtualParameter));
                        }
                    }
                }
                retVal.Add(parametersToSave);
            }

            if (session.UniqueChannels.Count > 0)
            {
                var channelsToSave = new XElement("Channels");

                // Cast<Channel> throws InvalidCastException if any value in UniqueChannels is not
                // a Channel.
                foreach (var channel in session.UniqueChannels.Values.Cast<Channel>())
                {
                    channelsToSave.Add(channelSerializer.Serialize(channel));
                }
                retVal.Add(channelsToSave);
            }

            // The conversions section is always appended, even when the session has no
            // conversions, unlike the sections above.
            retVal.Add(GetConversionsXml(session.Conversions, versionNumber));

            
            // The optional entity sections are written only for the flags that are set, in this
            // order: laps, items, constants, event definitions, error definitions, maps, markers,
            // then events.
            if ((entitiesRequested & SessionEntities.Laps) != 0)
            {
                retVal.Add(sessionEntities.SerializeLaps(session.Laps));
            }

            if ((entitiesRequested & SessionEntities.Items) != 0)
            {
                retVal.Add(sessionEntities.SerializeSessionItems(session.Items));
                retVal.Add(sessionEntities.SerializeLapItems(session.Laps.LapItems));
            }

            if ((entitiesRequested & SessionEntities.Constants) != 0)
            {
                retVal.Add(sessionEntities.SerializeConstants(session.Constants));
                retVal.Add(sessionEntities.SerializeLapConstants(session.Laps.Constants));
            }

            // The "EventDefinition" element is written even when there are no definitions, whereas
            // the events section below is left out when empty.
            if ((entitiesRequested & SessionEntities.EventDefinitions) != 0)
            {
                var eventDefinitionSerializer = SerializerFactory.GetInstance<IXmlSerializer<EventDefinition>>(versionNumber);
                var eventDefinitionsElement = new XElement("EventDefinition");
                session.EventDefinitions.ForEach(x => eventDefinitionsElement.Add(eventDefinitionSerializer.Serialize(x)));

                retVal.Add(eventDefinitionsElement);
            }

            if ((entitiesRequested & SessionEntities.ErrorDefinitions) != 0)
            {
                // Error definitions produce their own XML through GetXml instead of a factory
                // serializer.
                retVal.Add(session.ErrorDefinitions.GetXml());
            }


            if ((entitiesRequested & SessionEntities.Maps) != 0)
            {
                retVal.Add(sessionEntities.SerializeMaps(session.Maps));
                retVal.Add(sessionEntities.SerializeLapMaps(session.Laps.Maps));
            }
            if ((entitiesRequested & SessionEntities.Markers) != 0)
            {
                retVal.Add(sessionEntities.SerializeMarkers(session.Markers));
            }

            if ((entitiesRequested & SessionEntities.Events) != 0)
            {
                // Asks for event data over the range from tick 0 to the current SystemTime tick
                // count. The "Event" element is added only when that returns at least one event.
                var events = session.Events.GetEventData(0, SystemTime.Now.Ticks);
                if (events.Count > 0)
                {
                    var eventsElement = new XElement("Event");
                    foreach (var item in events)
                    {
                        eventsElement.Add(eventSerializer.Serialize(item));
                    }

                    retVal.Add(eventsElement);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Writes conversions grouped as table, text, formula, then rational, which differs from
        /// the grouping the reader returns. A conversion of any other type is not written.
        /// </summary>
        private XElement GetConversionsXml(IEnumerable<ConversionBase> conversions, Version versionForSerializing)
        {
            var tableXmlSerializer = SerializerFactory.GetInstance<IXmlSerializer<TableConversion>>(versionForSerializing);
            var textXmlSerializer = SerializerFactory.GetInstance<IXmlSerializer<TextConversion>>(versionForSerializing);
            var formulaXmlSerializer = SerializerFactory.GetInstance<IXmlSerializer<FormulaConversion>>(versionForSerializing);
            var rationalXmlSerializer = SerializerFactory.GetInstance<IXmlSerializer<RationalConversion>>(versionForSerializing);

            var returnXml = new XElement("ConversionBase");
            // Each `is` filter enumerates the conversions once more, and the matching serializer
            // receives the item cast to its concrete type.
            foreach (var tableConversion in conversions.Where(x => x is TableConversion))
            {
                returnXml.Add(tableXmlSerializer.Serialize(tableConversion as TableConversion));
            }
            foreach (var textConversion in conversions.Where(x => x is TextConversion))
            {
                returnXml.Add(textXmlSerializer.Serialize(textConversion as TextConversion));
            }
            foreach (var formulaConversion in conversions.Where(x => x is FormulaConversion))
            {
                returnXml.Add(formulaXmlSerializer.Serialize(formulaConversion as FormulaConversion));
            }
            foreach (var rationalConversion in conversions.Where(x => x is RationalConversion))
            {
                returnXml.Add(rationalXmlSerializer.Serialize(rationalConversion as RationalConversion));
            }

            return returnXml;
        }
    }
}
