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
    /// Configuration block layout before scalar parameters existed: the header fields, then each
    /// kind of configuration item as a count followed by the items, in the section order of
    /// SessionConfigurationBlockSerializerV5 without its final scalar parameter section. Scalar
    /// parameters in a block are not written in this layout.
    /// </summary>
    internal class SessionConfigurationBlockSerializer : IStreamSerializer2<UnlockListConfigurationBlock>, ISelectableFactorySerializer
    {
        /// <summary>
        /// There is one serializer per item kind. All of them are resolved for the same version, so
        /// a block must be read with the version that wrote it.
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
        /// <summary>
        /// These two are set only by the message-version constructor. With the file-version
        /// constructor they stay unset, so selector and BuildNewWith only make sense for an
        /// instance built from a MessageVersion.
        /// </summary>
        private readonly MessageVersionSerializerFactory factory;
        private readonly MessageVersion messageVersion;

        /// <summary>
        /// Each item serializer is resolved for this message version. BuildNewWith repeats this for
        /// another version with the same factory.
        /// </summary>
        public SessionConfigurationBlockSerializer(MessageVersionSerializerFactory factory, MessageVersion messageVersion)
        {
            this.factory = factory;
            this.messageVersion = messageVersion;
            parameterSerializer = factory.GetInstance<IStreamSerializer2<Parameter>>(new SerializerSelector(MessageEntityType.Parameter, messageVersion));
            virtualParameterSerializer = factory.GetInstance<IStreamSerializer2<VirtualParameter>>(new SerializerSelector(MessageEntityType.VirtualParameter, messageVersion));
            channelSerializer = factory.GetInstance<IStreamSerializer2<IChannel>>(new SerializerSelector(MessageEntityType.Channel, messageVersion));
            eventDefinitionSerializer = factory.GetInstance<IStreamSerializer2<EventDefinition>>(new SerializerSelector(MessageEntityType.EventDefinition, messageVersion));
            applicationGroupSerializer = factory.GetInstance<IStreamSerializer2<ApplicationGroup>>(new SerializerSelector(MessageEntityType.ApplicationGroup, messageVersion));
            parameterGroupSerializer = factory.GetInstance<IStreamSerializer2<ParameterGroup>>(new SerializerSelector(MessageEntityType.ParameterGroup, messageVersion));
            tableConversionSerializer = factory.GetInstance<IStreamSerializer2<TableConversion>>(new SerializerSelector(MessageEntityType.TableConversion, messageVersion));
            rationalConversionSerializer = factory.GetInstance<IStreamSerializer2<RationalConversion>>(new SerializerSelector(MessageEntityType.RationalConversion, messageVersion));
            formulaConversionSerializer = factory.GetInstance<IStreamSerializer2<FormulaConversion>>(new SerializerSelector(MessageEntityType.FormulaConversion, messageVersion));
            textConversionSerializer = factory.GetInstance<IStreamSerializer2<TextConversion>>(new SerializerSelector(MessageEntityType.TextConversion, messageVersion));
            functionParameterSerializer = factory.GetInstance<IStreamSerializer2<FunctionParameter>>(new SerializerSelector(MessageEntityType.FunctionParameter, messageVersion));
            errorDefinitionSerializer = factory.GetInstance<IStreamSerializer2<ErrorDefinition>>(new SerializerSelector(MessageEntityType.ErrorDefinition, messageVersion));
        }

        /// <summary>
        /// The same serializers are resolved here for a file format version instead of a message
        /// version.
        /// </summary>
        public SessionConfigurationBlockSerializer(Version version, IVersionSpecificInstanceFactory factory)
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
        }

        /// <summary>
        /// A new selector is built on each read. It identifies the configuration block for this
        /// instance's message version.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.SessionConfigurationBlock, messageVersion);

        public ISelectableSerializer BuildNewWith(MessageVersion version)
        {
            return new SessionConfigurationBlockSerializer(factory, version);
        }

        /// <summary>
        /// The write order is the format. Deserialize reads the same sections in the same order, so
        /// moving or adding a section here needs the same change there.
        /// </summary>
        public void Serialize(UnlockListConfigurationBlock configuration, Stream stream)
        {
            var parameters = configuration.Parameters;
            var conversions = configuration.Conversions;

            stream.WriteGuid((Guid)configuration.Key);
            stream.WriteUInt32(configuration.OwnerId);
            stream.WriteString(configuration.Identifier);
            stream.WriteBoolean(configuration.IsPeriodicConfigSet);
            stream.WriteString(configuration.ConnectionString);
            stream.WriteString(configuration.UserName);
            stream.WriteString(configuration.FileName);

            // Parameters are split by ParameterType: standard and virtual first, function last
            // after the groups. A parameter of any other type is written in no section. Cast
            // throws InvalidCastException if an item's ParameterType does not match its class.
            SerializeItems(parameters.Where(x => x.ParameterType == ParameterType.Standard).Cast<Parameter>().ToList(), parameterSerializer, stream);
            SerializeItems(parameters.Where(x => x.ParameterType == ParameterType.Virtual).Cast<VirtualParameter>().ToList(), virtualParameterSerializer, stream);
            SerializeItems(configuration.Channels.ToList(), channelSerializer, stream);
            // Conversions are split by runtime class, in the order table, rational, text, formula.
            // A conversion of any other class is dropped.
            SerializeItems(conversions.OfType<TableConversion>().ToList(), tableConversionSerializer, stream);
            SerializeItems(conversions.OfType<RationalConversion>().ToList(), rationalConversionSerializer, stream);
            SerializeItems(conversions.OfType<TextConversion>().ToList(), textConversionSerializer, stream);
            SerializeItems(conversions.OfType<FormulaConversion>().ToList(), formulaConversionSerializer, stream);
            SerializeItems(configuration.EventDefinitions.ToList(), eventDefinitionSerializer, stream);
            SerializeItems(configuration.ErrorDefinitions.ToList(), errorDefinitionSerializer, stream);
            SerializeItems(configuration.ApplicationGroups.ToList(), applicationGroupSerializer, stream);
            SerializeItems(configuration.ParameterGroups.ToList(), parameterGroupSerializer, stream);
            SerializeItems(parameters.Where(x => x.ParameterType == ParameterType.Function).Cast<FunctionParameter>().ToList(), functionParameterSerializer, stream);
            // The channel offset is the last field, after every item section.
            stream.WriteUInt32(configuration.ConfigChannelOffset);
        }

        public UnlockListConfigurationBlock Deserialize(Stream stream)
        {
            var sessionKey = (SessionKey)stream.ReadGuid();
            var ownerId = stream.ReadUInt32();
            var identifier = stream.ReadString();
            var isPeriodicConfigSet = stream.ReadBoolean();
            var connectionString = stream.ReadString();
            var userName = stream.ReadString();
            var fileName = stream.ReadString();

            // Parameters come back grouped as standard, virtual, then function, whatever their
            // order was when written. For example, a written list of [function A, standard B]
            // reads back as [B, A].
            var parameterBases = new List<ParameterBase>();
            // Conversions are likewise regrouped by kind, in table, rational, text, formula order.
            var conversions = new List<ConversionBase>();
            parameterBases.AddRange(DeserializeItems(parameterSerializer, stream));
            parameterBases.AddRange(DeserializeItems(virtualParameterSerializer, stream));
            var channels = DeserializeItems(channelSerializer, stream);
            conversions.AddRange(DeserializeItems(tableConversionSerializer, stream));
            conversions.AddRange(DeserializeItems(rationalConversionSerializer, stream));
            conversions.AddRange(DeserializeItems(textConversionSerializer, stream));
            conversions.AddRange(DeserializeItems(formulaConversionSerializer, stream));
            var eventDefinitions = DeserializeItems(eventDefinitionSerializer, stream);
            var errorDefinitions = DeserializeItems(errorDefinitionSerializer, stream);
            var applicationGroups = DeserializeItems(applicationGroupSerializer, stream);
            var parameterGroups = DeserializeItems(parameterGroupSerializer, stream);
            parameterBases.AddRange(DeserializeItems(functionParameterSerializer, stream));
            var configChannelOffset = stream.ReadUInt32();

            return new UnlockListConfigurationBlock(userName, connectionString, sessionKey, parameterBases,
                applicationGroups, parameterGroups, conversions, channels, eventDefinitions, errorDefinitions, ownerId,
                identifier, isPeriodicConfigSet, configChannelOffset, fileName);
        }

        /// <summary>
        /// Each section is a count followed by its items. An empty section still writes a count of
        /// zero, so the reader stays aligned.
        /// </summary>
        private static void SerializeItems<T>(ICollection<T> items, IStreamSerializer2<T> serializer, Stream stream)
        {
            stream.WriteInt32(items.Count);
            foreach (var item in items)
            {
                serializer.Serialize(item, stream);
            }
        }

        /// <summary>
        /// The list is not sized from the count. A zero or negative count just yields an empty
        /// list.
        /// </summary>
        private static List<T> DeserializeItems<T>(IStreamSerializer2<T> serializer, Stream stream)
        {
            var items = new List<T>();
            var count = stream.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                items.Add(serializer.Deserialize(stream));
            }

            return items;
        }
    }
}
