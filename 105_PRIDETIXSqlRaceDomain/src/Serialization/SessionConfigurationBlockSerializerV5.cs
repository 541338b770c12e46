/*
 * Turns a session configuration block into a flat binary stream and back. Each nested entity kind
 * goes through its own serializer, which the constructor resolves from a factory for one version.
 * Serialize first sorts the mixed parameter and conversion collections into one list per kind. It
 * then writes a fixed header, followed by count-prefixed lists in a fixed order. Deserialize reads
 * the same header and lists in that same order and merges the kinds back into shared lists, so
 * both methods must change together or round-tripping breaks. BuildNewWith and selector tie the
 * serializer to a message version, so a factory can obtain an equivalent serializer for another
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Acts both as the stream serializer for the block and as a version-selectable serializer that
    /// the factory can rebuild for another message version.
    /// </summary>
    internal class SessionConfigurationBlockSerializerV5 : IStreamSerializer2<UnlockListConfigurationBlock>, ISelectableFactorySerializer
    {
        /// <summary>
        /// Every nested serializer is requested with the same message version as this block, so
        /// nested records match the block's format. When no version is given, Version12 is used.
        /// </summary>
        public SessionConfigurationBlockSerializerV5(MessageVersionSerializerFactory factory, MessageVersion messageVersion = MessageVersion.Version12)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;

            // Each selector pairs an entity type with the version, and the factory returns the
            // serializer for that pair.
            parameterSerializer = factory.GetInstance<IStreamSerializer2<Parameter>>(new SerializerSelector(MessageEntityType.Parameter, this.messageVersion));
            virtualParameterSerializer = factory.GetInstance<IStreamSerializer2<VirtualParameter>>(new SerializerSelector(MessageEntityType.VirtualParameter, this.messageVersion));
            channelSerializer = factory.GetInstance<IStreamSerializer2<IChannel>>(new SerializerSelector(MessageEntityType.Channel, this.messageVersion));
            eventDefinitionSerializer = factory.GetInstance<IStreamSerializer2<EventDefinition>>(new SerializerSelector(MessageEntityType.EventDefinition, this.messageVersion));
            applicationGroupSerializer = factory.GetInstance<IStreamSerializer2<ApplicationGroup>>(new SerializerSelector(MessageEntityType.ApplicationGroup, this.messageVersion));
            parameterGroupSerializer = factory.GetInstance<IStreamSerializer2<ParameterGroup>>(new SerializerSelector(MessageEntityType.ParameterGroup, this.messageVersion));
            tableConversionSerializer = factory.GetInstance<IStreamSerializer2<TableConversion>>(new SerializerSelector(MessageEntityType.TableConversion, this.messageVersion));
            rationalConversionSerializer = factory.GetInstance<IStreamSerializer2<RationalConversion>>(new SerializerSelector(MessageEntityType.RationalConversion, this.messageVersion));
            formulaConversionSerializer = factory.GetInstance<IStreamSerializer2<FormulaConversion>>(new SerializerSelector(MessageEntityType.FormulaConversion, this.messageVersion));
            textConversionSerializer = factory.GetInstance<IStreamSerializer2<TextConversion>>(new SerializerSelector(MessageEntityType.TextConversion, this.messageVersion));
            functionParameterSerializer = factory.GetInstance<IStreamSerializer2<FunctionParameter>>(new SerializerSelector(MessageEntityType.FunctionParameter, this.messageVersion));
            errorDefinitionSerializer = factory.GetInstance<IStreamSerializer2<ErrorDefinition>>(new SerializerSelector(MessageEntityType.ErrorDefinition, this.messageVersion));
            scalarParameterSerializer = factory.GetInstance<IStreamSerializer2<ScalarParameter>>(new SerializerSelector(MessageEntityType.ScalarParameter, this.messageVersion));
        }

        /// <summary>
        /// The stream layout is header fields, then thirteen count-prefixed lists, with the config
        /// channel offset placed before the last list.
        /// </summary>
        public void Serialize(UnlockListConfigurationBlock configuration, Stream stream)
        {
            var serializedParameters = new List<Parameter>();
            var serializedScalarParameters = new List<ScalarParameter>();
            var serializedVirtualParameters = new List<VirtualParameter>();
            var serializedFunctionParameters = new List<FunctionParameter>();
            var serializedTableConversions = new List<TableConversion>();
            var serializedTextConversions = new List<TextConversion>();
            var serializedRationalConversions = new List<RationalConversion>();
            var serializedFormulaConversions = new List<FormulaConversion>();

            // Parameters are split on their ParameterType value. A parameter whose type matches
            // none of the four cases is skipped and never reaches the stream.
            foreach (var parameterBase in configuration.Parameters)
            {
                switch (parameterBase.ParameterType)
                {
                    case ParameterType.Standard:

                        serializedParameters.Add(parameterBase as Parameter);
                        break;
                    case ParameterType.Scalar:

                        serializedScalarParameters.Add(parameterBase as ScalarParameter);
                        break;
                    case ParameterType.Function:

                        serializedFunctionParameters.Add(parameterBase as FunctionParameter);
                        break;
                    case ParameterType.Virtual:

                        serializedVirtualParameters.Add(parameterBase as VirtualParameter);
                        break;
                }
            }

            // Conversions are split by runtime type, and the first matching is-check wins. A
            // conversion of any other type is dropped without error.
            foreach (var conversion in configuration.Conversions)
            {
                if (conversion is TableConversion)
                    serializedTableConversions.Add(conversion as TableConversion);
                else if (conversion is TextConversion)
                    serializedTextConversions.Add(conversion as TextConversion);
                else if (conversion is RationalConversion)
                    serializedRationalConversions.Add(conversion as RationalConversion);
                else if (conversion is FormulaConversion)
                    serializedFormulaConversions.Add(conversion as FormulaConversion);
            }

            // The seven header fields must stay in the same order and use the same primitive types
            // as the reads in Deserialize. The key is written as a Guid through an explicit cast.
            stream.WriteGuid((Guid)configuration.Key);
            stream.WriteUInt32(configuration.OwnerId);
            stream.WriteString(configuration.Identifier);
            stream.WriteBoolean(configuration.IsPeriodicConfigSet);
            stream.WriteString(configuration.ConnectionString);
            stream.WriteString(configuration.UserName);
            stream.WriteString(configuration.FileName);

            // The list order is fixed: standard, virtual, channels, table, rational, text,
            // formula, events, errors, application groups, parameter groups, function parameters,
            // then scalar parameters. Inserting, removing or reordering an entry shifts every
            // later read.
            SerializeItems(serializedParameters, parameterSerializer, stream);
            SerializeItems(serializedVirtualParameters, virtualParameterSerializer, stream);
            // The remaining collections are not split, so they are materialised with ToList to
            // satisfy the ICollection parameter of SerializeItems.
            SerializeItems(configuration.Channels.ToList(), channelSerializer, stream);
            SerializeItems(serializedTableConversions, tableConversionSerializer, stream);
            SerializeItems(serializedRationalConversions, rationalConversionSerializer, stream);
            SerializeItems(serializedTextConversions, textConversionSerializer, stream);
            SerializeItems(serializedFormulaConversions, formulaConversionSerializer, stream);
            SerializeItems(configuration.EventDefinitions.ToList(), eventDefinitionSerializer, stream);
            SerializeItems(configuration.ErrorDefinitions.ToList(), errorDefinitionSerializer, stream);
            SerializeItems(configuration.ApplicationGroups.ToList(), applicationGroupSerializer, stream);
            SerializeItems(configuration.ParameterGroups.ToList(), parameterGroupSerializer, stream);
            SerializeItems(serializedFunctionParameters, functionParameterSerializer, stream);
            // The offset is a bare UInt32 placed between the function and scalar parameter lists,
            // and Deserialize reads it at exactly this point.
            stream.WriteUInt32(configuration.ConfigChannelOffset);
            SerializeItems(serializedScalarParameters, scalarParameterSerializer, stream);
        }

        /// <summary>
        /// The four parameter kinds return in one list in stream order: standard, virtual,
        /// function, scalar. Conversions return in table, rational, text, formula order. The
        /// original interleaving is lost, so input parameters [scalar A, standard B] come back as
        /// [B, A].
        /// </summary>
        public UnlockListConfigurationBlock Deserialize(Stream stream)
        {
            var applicationGroups = new List<ApplicationGroup>();
            var parameterBases = new List<ParameterBase>();
            var channels = new List<IChannel>();
            var eventDefinitions = new List<EventDefinition>();
            var conversions = new List<ConversionBase>();
            var parameterGroups = new List<ParameterGroup>();
            var errorDefinitions = new List<ErrorDefinition>();

            // The Guid read from the stream is cast to SessionKey to mirror the Guid cast used on
            // write.
            var sessionKey = (SessionKey)(stream.ReadGuid());
            var ownerId = stream.ReadUInt32();
            var identifier = stream.ReadString();
            var isPeriodicConfigSet = stream.ReadBoolean();
            var connectionString = stream.ReadString();
            var userName = stream.ReadString();
            var fileName = stream.ReadString();

            // Each call consumes one count-prefixed list, so these lines must follow the same
            // sequence as the SerializeItems calls in Serialize.
            parameterBases.AddRange(DeserializeItems(parameterSerializer, stream));
            parameterBases.AddRange(DeserializeItems(virtualParameterSerializer, stream));
            channels.AddRange(DeserializeItems(channelSerializer, stream));
            conversions.AddRange(DeserializeItems(tableConversionSerializer, stream));
            conversions.AddRange(DeserializeItems(rationalConversionSerializer, stream));
            conversions.AddRange(DeserializeItems(textConversionSerializer, stream));
            conversions.AddRange(DeserializeItems(formulaConversionSerializer, stream));
            eventDefinitions.AddRange(DeserializeItems(eventDefinitionSerializer, stream));
            errorDefinitions.AddRange(DeserializeItems(errorDefinitionSerializer, stream));
            applicationGroups.AddRange(DeserializeItems(applicationGroupSerializer, stream));
            parameterGroups.AddRange(DeserializeItems(parameterGroupSerializer, stream));
            parameterBases.AddRange(DeserializeItems(functionParameterSerializer, stream));
            // This value is read between the function and scalar lists, matching where Serialize
            // wrote it.
            var configChannelOffset = stream.ReadUInt32(); 

            parameterBases.AddRange(DeserializeItems(scalarParameterSerializer, stream));

            // Every value read above is handed to the block constructor in that constructor's own
            // argument order, which differs from the stream order.
            return new UnlockListConfigurationBlock(userName, connectionString, sessionKey, parameterBases,
                                              applicationGroups, parameterGroups, conversions,
                                              channels, eventDefinitions, errorDefinitions, ownerId,
                                              identifier, isPeriodicConfigSet, configChannelOffset, fileName);
        }

        /// <summary>
        /// The method writes an Int32 count and then each item through the given serializer. For
        /// example, three channels produce a count of 3 followed by three channel records, and an
        /// empty list writes only a zero count.
        /// </summary>
        private static void SerializeItems<T>(ICollection<T> items, IStreamSerializer2<T> serializer, Stream stream)
        {
            stream.WriteInt32(items.Count);
            foreach (var item in items)
                serializer.Serialize(item, stream);
        }

        /// <summary>
        /// Reads the Int32 count and then deserializes that many items. A count of zero or below
        /// leaves the loop unrun and yields an empty list. Each nested deserializer must consume
        /// exactly its own record, or every later read is misaligned.
        /// </summary>
        private static ICollection<T> DeserializeItems<T>(IStreamSerializer2<T> serializer, Stream stream)
        {
            var items = new List<T>();
            var count = stream.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                items.Add(serializer.Deserialize(stream));
            }
            return items;
        }

        /// <summary>
        /// Builds a fresh instance on the same factory, so all thirteen nested serializers are
        /// resolved again for the new version.
        /// </summary>
        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionConfigurationBlockSerializerV5(factory, version);
        }

        /// <summary>
        /// A new selector is created on each access, pairing the SessionConfigurationBlock entity
        /// type with this instance's message version.
        /// </summary>
        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.SessionConfigurationBlock, messageVersion); }
        }

        /// <summary>
        /// Resolves the same thirteen nested serializers, keyed by a Version from an
        /// IVersionSpecificInstanceFactory instead of a message-version selector.
        /// </summary>
        public SessionConfigurationBlockSerializerV5(Version version, IVersionSpecificInstanceFactory factory)
        {
            parameterSerializer = factory.GetInstance<IStreamSerializer2<Parameter>>(version);
            virtualParameterSerializer = factory.GetInstance<IStreamSerializer2<VirtualParameter>>(version);
            channelSerializer = factory.GetInstance<IStreamSerializer2<IChannel>>(version);
            eventDefinitionSerializer = factory.GetInstance<IStreamSerializer2<EventDefinition>>(version);
            applicationGroupSerializer = factory.GetInstance<IStreamSerializer2<ApplicationGroup>>(version);
            parameterGroupSerializer = factory.GetInstance<IStreamSerializer2<ParameterGroup>>(version);
            tableConversionSerializer = factory.GetInstance<IStreamSerializer2<TableConversion>>(version);
            rationalConversionSerializer = factory.GetInstance<IStreamSerializer2<RationalConversion>>(version);
            formulaConversionSerializer = factory.GetInstance<IStreamSerializer2<FormulaConversion>>(version);
            textConversionSerializer = factory.GetInstance<IStreamSerializer2<TextConversion>>(version);
            functionParameterSerializer = factory.GetInstance<IStreamSerializer2<FunctionParameter>>(version);
            errorDefinitionSerializer = factory.GetInstance<IStreamSerializer2<ErrorDefinition>>(version);
            scalarParameterSerializer = factory.GetInstance<IStreamSerializer2<ScalarParameter>>(version);
        }

        /// <summary>
        /// Each nested serializer is assigned once in a constructor and then shared by Serialize
        /// and Deserialize.
        /// </summary>
        private readonly IStreamSerializer2<Parameter> parameterSerializer;
        private readonly IStreamSerializer2<IChannel> channelSerializer;
        private readonly IStreamSerializer2<EventDefinition> eventDefinitionSerializer;
        private readonly IStreamSerializer2<ParameterGroup> parameterGroupSerializer;
        private readonly IStreamSerializer2<ApplicationGroup> applicationGroupSerializer;
        private readonly IStreamSerializer2<VirtualParameter> virtualParameterSerializer;
        private readonly IStreamSerializer2<TableConversion> tableConversionSerializer;
        private readonly IStreamSerializer2<RationalConversion> rationalConversionSerializer;
        private readonly IStreamSerializer2<FormulaConversion> formulaConversionSerializer;
        private readonly IStreamSerializer2<TextConversion> textConversionSerializer;
        private readonly IStreamSerializer2<FunctionParameter> functionParameterSerializer;
        private readonly IStreamSerializer2<ErrorDefinition> errorDefinitionSerializer;
        private readonly IStreamSerializer2<ScalarParameter> scalarParameterSerializer;
        /// <summary>
        /// The factory is kept so that BuildNewWith can create an equivalent serializer for another
        /// version.
        /// </summary>
        private readonly MessageVersionSerializerFactory factory;
        /// <summary>
        /// This version is reported by selector and is used by the first constructor to resolve
        /// every nested serializer.
        /// </summary>
        private readonly MessageVersion messageVersion;
    }
}
