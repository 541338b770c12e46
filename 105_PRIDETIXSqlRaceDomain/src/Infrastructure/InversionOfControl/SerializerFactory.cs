/*
 * Holds one process-wide versioned instance factory and hands out serializers and a data
 * compressor from it, keyed by the requested interface and a format version. One of the two
 * Initialize overloads must run before any GetInstance or GetLatestSerializationVersion call,
 * because the static field starts null and each accessor dereferences it directly. Each overload
 * replaces the whole factory, so registrations from an earlier call are not kept.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using System;
    using PRIDETIX.SqlRace.Domain.Serialization;

    /// <summary>
    /// Utility class to create serializers.
    /// </summary>
    internal static class SerializerFactory
    {
        /// <summary>
        /// Shared by every caller in the process and null until an Initialize overload assigns it.
        /// </summary>
        private static IVersionSpecificInstanceFactory factory;

        /// <summary>
        /// Uses a factory built elsewhere with whatever registrations it carries; none of the
        /// default registrations below are added to it.
        /// </summary>
        public static void Initialize(IVersionSpecificInstanceFactory injectedFactory)
        {
            factory = injectedFactory;
        }

        /// <summary>
        /// Each registration pairs an interface with one implementation and a version, so one
        /// interface can be registered more than once under different versions, as the
        /// row-definition and session serializers are.
        /// </summary>
        public static void Initialize()
        {
            factory = new VersionSpecificInstanceFactory();

            // This creator is a one-argument lambda that forwards its argument to the serializer
            // constructor, unlike the parameterless creators below.
            factory.RegisterFactory<ISessionEntitiesXmlSerializer, SessionEntitiesXmlSerializer>(
                new Version("1.0"),
                arg => new SessionEntitiesXmlSerializer(arg));

            factory.RegisterFactory<IXmlSerializer<BasicSessionInformation>, BasicSessionInformationXmSerializer>(
                new Version("1.0"),
                () => new BasicSessionInformationXmSerializer());

            factory.RegisterFactory<IXmlSerializer<Lap>, LapXmlSerializer>(
                new Version("1.0"),
                () => new LapXmlSerializer());

            factory.RegisterFactory<IXmlSerializer<SessionDataItem>, SessionDataItemSerializer>(
                new Version("1.0"),
                () => new SessionDataItemSerializer());

            factory.RegisterFactory<IXmlSerializer<Constant>, ConstantSerializer>(
                new Version("1.0"),
                () => new ConstantSerializer());

            factory.RegisterFactory<IXmlSerializer<LapDataItem>, LapDataItemSerializer>(
                new Version("1.0"),
                () => new LapDataItemSerializer());

            factory.RegisterFactory<IXmlSerializer<LapConstant>, LapConstantSerializer>(
                new Version("1.0"),
                () => new LapConstantSerializer());

            factory.RegisterFactory<IXmlSerializer<Marker>, MarkerSerializer>(
                new Version("1.0"),
                () => new MarkerSerializer());

            factory.RegisterFactory<IXmlSerializer<EventDefinition>, EventDefinitionXmlSerializer>(
                new Version("1.0"),
                () => new EventDefinitionXmlSerializer());

            // V1 is registered under 1.0 and V2 under 1.1, so the version passed to GetInstance
            // decides which row-definition format is used.
            factory.RegisterFactory<ISerializer<RowDataDefinition>, RowDefinitionSerializerV1>(
                new Version("1.0"),
                () => new RowDefinitionSerializerV1());

            factory.RegisterFactory<ISerializer<RowDataDefinition>, RowDefinitionSerializerV2>(
                new Version("1.1"),
                () => new RowDefinitionSerializerV2());

            factory.RegisterFactory<IDataCompressor, DataCompressorV1>(
                new Version("1.0"),
                () => new DataCompressorV1());

            factory.RegisterFactory<ISerializer<Event>, EventSerializerV1>(
                new Version("1.0"),
                () => new EventSerializerV1());

            factory.RegisterFactory<ISerializer<Repositories.Events.EventUpdate>, EventUpdateSerializer>(
                new Version("1.0"),
                () => new EventUpdateSerializer());

            factory.RegisterFactory<IXmlSerializer<Parameter>, ParameterSerializer>(
                new Version("1.0"),
                () => new ParameterSerializer());

            factory.RegisterFactory<IXmlSerializer<VirtualParameter>, VirtualParameterSerializer>(
                new Version("1.0"),
                () => new VirtualParameterSerializer());

            factory.RegisterFactory<IXmlSerializer<Channel>, ChannelSerializer>(
                new Version("1.0"),
                () => new ChannelSerializer());

            factory.RegisterFactory<IXmlSerializer<ApplicationGroup>, ApplicationGroupSerializer>(
                new Version("1.0"),
                () => new ApplicationGroupSerializer());
            
            factory.RegisterFactory<IXmlSerializer<ParameterGroup>, ParameterGroupSerializer>(
                new Version("1.0"),
                () => new ParameterGroupSerializer());

            // Event already has a binary ISerializer at 1.0; this one is keyed by the separate
            // IXmlSerializer interface, so both coexist at the same version.
            factory.RegisterFactory<IXmlSerializer<Event>, EventXmlSerializer>(
                new Version("1.0"),
                () => new EventXmlSerializer());

            factory.RegisterFactory<ISessionXmlSerializer, SessionXmlSerializer>(
                new Version("1.0"),
                () => new SessionXmlSerializer());

            // Sits beside the 1.0 session serializer; only a caller that asks for 1.1 receives
            // this V2 implementation.
            factory.RegisterFactory<ISessionXmlSerializer, SessionXmlSerializerV2>(
                new Version("1.1"),
                () => new SessionXmlSerializerV2());

            factory.RegisterFactory<ISerializer<TableConversion>, TableConversionSerializer>(
                new Version("1.0"),
                () => new TableConversionSerializer());

            factory.RegisterFactory<IXmlSerializer<TableConversion>, TableConversionXmlSerializer>(
                new Version("1.0"),
                () => new TableConversionXmlSerializer());

            factory.RegisterFactory<IXmlSerializer<RationalConversion>, RationalConversionXmlSerializer>(
                new Version("1.0"),
                () => new RationalConversionXmlSerializer());

            factory.RegisterFactory<IXmlSerializer<TextConversion>, TextConversionXmlSerializer>(
                new Version("1.0"),
                () => new TextConversionXmlSerializer());

            factory.RegisterFactory<IXmlSerializer<FormulaConversion>, FormulaConversionXmlSerializer>(
                new Version("1.0"),
                () => new FormulaConversionXmlSerializer());
        }

        public static T GetInstance<T>(Version version)
        {
            return factory.GetInstance<T>(version);
        }

        /// <summary>
        /// Always asks for 1.0, so for an interface registered at both 1.0 and 1.1 it returns the
        /// older one; ISessionXmlSerializer yields SessionXmlSerializer, not
        /// SessionXmlSerializerV2.
        /// </summary>
        public static T GetInstance<T>()
        {
            return factory.GetInstance<T>(new Version("1.0"));
        }

        /// <summary>
        /// The answer comes wholly from the current factory, so it reflects whichever registrations
        /// the last Initialize call put in place.
        /// </summary>
        internal static Version GetLatestSerializationVersion()
        {
            return factory.GetLatestSerializationVersion();
        }
    }
}
