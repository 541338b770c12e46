/*
 * Converts a SessionConfigurationBlock to and from a session XElement. The constructor builds one
 * sub-serializer per entity kind, all at the caller's message version. Serialize writes a session
 * element with a guid attribute and one container for each non-empty collection. Deserialize reads
 * the same containers back, sends parameters and conversions to the matching sub-serializer by
 * their type attribute, and then fills a new block. Container names, type attribute values and the
 * guid attribute must stay identical on both sides for a round trip to work.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Serialization;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class SessionConfigurationSerializer : IXmlSerializer<SessionConfigurationBlock>
    {
        /// <summary>
        /// Each field is set once in the constructor and handles one entity kind; the four
        /// conversion serializers are chosen by conversion subtype.
        /// </summary>
        private readonly IXmlSerializer<Parameter> parameterSerializer;
        private readonly IXmlSerializer<Channel> channelSerializer;
        private readonly IXmlSerializer<EventDefinition> eventdefinitionSerializer;
        private readonly IXmlSerializer<ParameterGroup> parameterGroupSerializer;
        private readonly IXmlSerializer<ApplicationGroup> applicationGroupSerializer;
        private readonly IXmlSerializer<VirtualParameter> virtualParameterSerializer;
        private readonly IXmlSerializer<TableConversion> tableConversionSerializer;
        private readonly IXmlSerializer<RationalConversion> rationalConversionSerializer;
        private readonly IXmlSerializer<FormulaConversion> formulaConversionSerializer;
        private readonly IXmlSerializer<TextConversion> textConversionSerializer;

        /// <summary>
        /// Only MessageVersion is taken from the argument; each sub-serializer gets a fresh
        /// selector that pairs this version with its own MessageEntityType, so all parts of a
        /// session are handled at one version.
        /// </summary>
        public SessionConfigurationSerializer(SerializerSelector serializerSelector)
        {
            parameterSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<Parameter>>(new SerializerSelector(MessageEntityType.Parameter, serializerSelector.MessageVersion));
            virtualParameterSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<VirtualParameter>>(new SerializerSelector(MessageEntityType.VirtualParameter, serializerSelector.MessageVersion));
            channelSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<Channel>>(new SerializerSelector(MessageEntityType.Channel, serializerSelector.MessageVersion));
            eventdefinitionSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<EventDefinition>>(new SerializerSelector(MessageEntityType.EventDefinition, serializerSelector.MessageVersion));
            applicationGroupSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<ApplicationGroup>>(new SerializerSelector(MessageEntityType.ApplicationGroup, serializerSelector.MessageVersion));
            parameterGroupSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<ParameterGroup>>(new SerializerSelector(MessageEntityType.ParameterGroup, serializerSelector.MessageVersion));
            tableConversionSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<TableConversion>>(new SerializerSelector(MessageEntityType.TableConversion, serializerSelector.MessageVersion));
            rationalConversionSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<RationalConversion>>(new SerializerSelector(MessageEntityType.RationalConversion, serializerSelector.MessageVersion));
            formulaConversionSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<FormulaConversion>>(new SerializerSelector(MessageEntityType.FormulaConversion, serializerSelector.MessageVersion));
            textConversionSerializer = MessageSerializerFactory.GetInstance<IXmlSerializer<TextConversion>>(new SerializerSelector(MessageEntityType.TextConversion, serializerSelector.MessageVersion));
        }

        /// <summary>
        /// Gathers conversions in four passes over the conversionFunction children of
        /// ConversionBase, one pass per type attribute value, so the list is grouped Rational,
        /// Table, Text, Formula whatever the document order. An element whose type matches none of
        /// the four is skipped. Example: document order Table, Rational, Table gives Rational,
        /// Table, Table.
        /// </summary>
        private IList<ConversionBase> CreateConversionsFromSessionXml(XElement sessionXml)
        {
            var conversions = new List<ConversionBase>();

            foreach (var element in sessionXml.MatchingElements("ConversionBase", "conversionFunction").Where(x => x.AttributeStringValue("type") == "RationalConversion"))
            {
                conversions.Add(CreateConversionFromXml(element, rationalConversionSerializer));
            }

            foreach (var element in sessionXml.MatchingElements("ConversionBase", "conversionFunction").Where(x => x.AttributeStringValue("type") == "TableConversion"))
            {
                conversions.Add(CreateConversionFromXml(element, tableConversionSerializer));
            }

            foreach (var element in sessionXml.MatchingElements("ConversionBase", "conversionFunction").Where(x => x.AttributeStringValue("type") == "TextConversion"))
            {
                conversions.Add(CreateConversionFromXml(element, textConversionSerializer));
            }

            foreach (var element in sessionXml.MatchingElements("ConversionBase", "conversionFunction").Where(x => x.AttributeStringValue("type") == "FormulaConversion"))
            {
                conversions.Add(CreateConversionFromXml(element, formulaConversionSerializer));
            }

            return conversions;
        }

        /// <summary>
        /// Generic helper that lets each typed serializer's result be added to the ConversionBase
        /// list; the constraint keeps T a conversion.
        /// </summary>
        private static T CreateConversionFromXml<T>(XElement element, IXmlSerializer<T> serializer) where T : ConversionBase
        {
            return serializer.Deserialize(element);
        }


        /// <summary>
        /// Rebuilds a block from a session element; every child section is deserialized before the
        /// guid is read.
        /// </summary>
        public SessionConfigurationBlock Deserialize(XElement sessionXElement)
        {
            // XName.ToString includes any namespace in braces, so a session root in a namespace
            // also fails this check and throws.
            if (sessionXElement.Name.ToString() != "session")
            {
                throw new ApplicationException("Unknown session data");
            }

            var parameterGroups = new List<ParameterGroup>();
            var groups = new List<ApplicationGroup>();
            var parameters = new List<ParameterBase>();
            var channels = new List<Channel>();
            var eventDefs = new List<EventDefinition>();
            var conversions = new List<ConversionBase>();

            // Parameters are read in two passes, plain Parameter first and VirtualParameter
            // second, so the list is grouped by kind; parameterBase elements with any other type
            // value are ignored.
            foreach (var element in sessionXElement.MatchingElements("Parameters", "parameterBase").Where(x => x.AttributeStringValue("type") == "Parameter"))
            {
                parameters.Add(parameterSerializer.Deserialize(element));
            }

            foreach (var element in sessionXElement.MatchingElements("Parameters", "parameterBase").Where(x => x.AttributeStringValue("type") == "VirtualParameter"))
            {
                parameters.Add(virtualParameterSerializer.Deserialize(element));
            }

            foreach (var element in sessionXElement.MatchingElements("Channels", "channel"))
            {
                channels.Add(channelSerializer.Deserialize(element));
            }

            foreach (var element in sessionXElement.MatchingElements("ParameterGroups", "parameterGroup"))
            {
                parameterGroups.Add(parameterGroupSerializer.Deserialize(element));
            }

            // Arrives already grouped by type from the helper above.
            conversions.AddRange(CreateConversionsFromSessionXml(sessionXElement));

            // The container is named EventDefinition, the same name that Serialize writes.
            foreach (var element in sessionXElement.MatchingElements("EventDefinition", "eventDefinition"))
            {
                eventDefs.Add(eventdefinitionSerializer.Deserialize(element));
            }

            foreach (var element in sessionXElement.MatchingElements("ApplicationGroups", "applicationGroup"))
            {
                groups.Add(applicationGroupSerializer.Deserialize(element));
            }
            
            // new Guid throws FormatException if the attribute text is not in a GUID format.
            var sessionKey = new Guid(sessionXElement.AttributeStringValue("guid"));
            var configurationBlock = new SessionConfigurationBlock(sessionKey);
            // Groups are added one at a time through method groups, while conversions, parameters,
            // event definitions and channels are handed over as whole lists in this order.
            parameterGroups.ForEach(configurationBlock.AddParameterGroup);
            groups.ForEach(configurationBlock.AddGroup);
            configurationBlock.AddConversions(conversions);
            configurationBlock.AddParameters(parameters);
            configurationBlock.AddEventDefinitions(eventDefs);
            configurationBlock.AddChannels(channels);

            return configurationBlock;
        }

        /// <summary>
        /// Only containers whose collection is non-empty are written, so an empty block produces a
        /// bare session element carrying just the guid attribute.
        /// </summary>
        public XElement Serialize(SessionConfigurationBlock item)
        {
            var sessionElement = new XElement("session",
                   new XAttribute("guid", item.SessionKey));


            if (item.Parameters.Count > 0)
            {
                var paramsElement = new XElement("Parameters");
                
                // Plain Parameter items are written before VirtualParameter items, and an item of
                // any other ParameterBase type matches neither filter and is dropped. Each as cast
                // follows an is filter, so it never yields null. Example: items V1, P1, P2 are
                // written P1, P2, V1.
                foreach (var parameter in item.Parameters.Where(x => x is Parameter))
                {
                    var par = parameter as Parameter;
                    paramsElement.Add(parameterSerializer.Serialize(par));
                }

                foreach (var parameter in item.Parameters.Where(x => x is VirtualParameter))
                {
                    var par = parameter as VirtualParameter;
                    paramsElement.Add(virtualParameterSerializer.Serialize(par));
                }

                sessionElement.Add(paramsElement);
            }

            if (item.Channels.Count > 0)
            {
                var channelsElement = new XElement("Channels");
                foreach (var channel in item.Channels)
                {
                    channelsElement.Add(channelSerializer.Serialize(channel));
                }

                sessionElement.Add(channelsElement);
            }

            if (item.Conversions.Count > 0)
            {
                // Conversions are written Table, Text, Formula, Rational, but Deserialize regroups
                // them Rational, Table, Text, Formula, so a round trip keeps the members but can
                // change their list order.
                var conversionsElement = new XElement("ConversionBase");
                foreach (var conversion in item.Conversions.Where(x => x is TableConversion))
                {
                    conversionsElement.Add(tableConversionSerializer.Serialize(conversion as TableConversion));
                }

                foreach (var conversion in item.Conversions.Where(x => x is TextConversion))
                {
                    conversionsElement.Add(textConversionSerializer.Serialize(conversion as TextConversion));
                }

                foreach (var conversion in item.Conversions.Where(x => x is FormulaConversion))
                {
                    conversionsElement.Add(formulaConversionSerializer.Serialize(conversion as FormulaConversion));
                }

                foreach (var conversion in item.Conversions.Where(x => x is RationalConversion))
                {
                    conversionsElement.Add(rationalConversionSerializer.Serialize(conversion as RationalConversion));
                }

                sessionElement.Add(conversionsElement);
            }

            if (item.EventDefinitions.Count > 0)
            {
                var eventdefsElement = new XElement("EventDefinition");
                foreach (var eventdefinition in item.EventDefinitions)
                {
                    eventdefsElement.Add(eventdefinitionSerializer.Serialize(eventdefinition));
                }

                sessionElement.Add(eventdefsElement);
            }

            // Written ApplicationGroups then ParameterGroups, whereas Deserialize reads
            // ParameterGroups first.
            if (item.ApplicationGroups.Count > 0)
            {
                var groupElement = new XElement("ApplicationGroups");
                foreach (var group in item.ApplicationGroups)
                {
                    groupElement.Add(applicationGroupSerializer.Serialize(group));
                }

                sessionElement.Add(groupElement);

            }

            if (item.ParameterGroups.Count > 0)
            {
                var groupElement = new XElement("ParameterGroups");
                foreach (var group in item.ParameterGroups)
                {
                    groupElement.Add(parameterGroupSerializer.Serialize(group));
                }

                sessionElement.Add(groupElement);

            }

            return sessionElement;
        }
    }
}
