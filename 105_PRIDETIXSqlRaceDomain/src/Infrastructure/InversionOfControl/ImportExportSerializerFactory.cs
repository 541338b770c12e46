/*
 * Builds and holds one process-wide registry that maps a requested interface type and a
 * serialization version to a delegate creating the serializer for session import and export.
 * Initialize() fills a new VersionSpecificInstanceFactory with registrations, while
 * Initialize(injectedFactory) swaps in a prepared registry and registers nothing. GetInstance and
 * GetLatestSerializationVersion just forward to whichever registry was stored last, so one of the
 * Initialize overloads must run before either lookup. Many interfaces are registered several times
 * at rising versions, such as the session configuration block at 1.0, 1.4, 1.5, 1.6, 1.7 and 1.9.
 * Which of those entries a lookup returns is decided by the stored registry, not here.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using System;
    using Enumerators;
    using Serialization;

    /// <summary>
    /// Base factory for returning serializer instances, based on supplied version information.
    /// </summary>
    internal static class ImportExportSerializerFactory
    {
        /// <summary>
        /// Fixed at 1.7, separate from the highest version registered below, which is 1.15. Using a
        /// const declared further down is fine here because const values are fixed at compile time,
        /// so this static field never sees an unset value.
        /// </summary>
        public static readonly Version LatestVersionForSQLServerFileStream = new(SerializerVersion1Point7);
        private const string SerializerVersion1Point0 = "1.0";
        private const string SerializerVersion1Point1 = "1.1";
        private const string SerializerVersion1Point2 = "1.2";
        private const string SerializerVersion1Point3 = "1.3";
        private const string SerializerVersion1Point4 = "1.4";
        private const string SerializerVersion1Point5 = "1.5";
        private const string SerializerVersion1Point6 = "1.6";
        private const string SerializerVersion1Point7 = "1.7";
        private const string SerializerVersion1Point8 = "1.8";
        private const string SerializerVersion1Point9 = "1.9";
        /// <summary>
        /// Version parses each part as an integer, so "1.10" has minor 10 and sorts after "1.9"
        /// (minor 9), not before it as the decimal 1.10 would. The same holds for 1.11 to 1.15.
        /// </summary>
        private const string SerializerVersion1Point10 = "1.10";
        private const string SerializerVersion1Point11 = "1.11";
        private const string SerializerVersion1Point12 = "1.12";
        private const string SerializerVersion1Point13 = "1.13";
        private const string SerializerVersion1Point14 = "1.14";
        private const string SerializerVersion1Point15 = "1.15";

        /// <summary>
        /// Null until an Initialize overload runs. GetInstance and GetLatestSerializationVersion
        /// dereference it with no check, so calling either one earlier throws
        /// NullReferenceException.
        /// </summary>
        private static IVersionSpecificInstanceFactory factory;

        /// <summary>
        /// Replaces the whole registry with the supplied one and adds no registrations, so it must
        /// already hold every type and version that callers will ask for. Calling this after
        /// Initialize() discards everything that overload registered.
        /// </summary>
        public static void Initialize(IVersionSpecificInstanceFactory injectedFactory)
        {
            // The registration lambdas created by Initialize() read this static field when they
            // run, so any later call here also changes the registry handed to serializers created
            // from those lambdas.
            factory = injectedFactory;
        }

        /// <summary>
        /// Each call builds a new registry from scratch, so calling it twice leaves only the second
        /// set of registrations.
        /// </summary>
        public static void Initialize()
        {
            // The field is assigned before any registration because the lambdas below that take an
            // argument pass this same field to the serializers they construct.
            factory = new VersionSpecificInstanceFactory();

            //Session Configuration
            factory.RegisterFactory<IStreamSerializer2<BasicSessionInformation>, BasicSessionInformationSerializer>(new Version(SerializerVersion1Point0), () => new BasicSessionInformationSerializer());
            // Each configuration-block serializer gets the creation argument and the registry
            // itself. Registrations run from 1.0 here to 1.9 at the last line of this group,
            // skipping 1.8.
            factory.RegisterFactory<IStreamSerializer2<UnlockListConfigurationBlock>, SessionConfigurationBlockSerializer>(new Version(SerializerVersion1Point0),(arg) => new SessionConfigurationBlockSerializer(arg, factory));
            factory.RegisterFactory<IStreamSerializer2<UnlockListConfigurationBlock>, SessionConfigurationBlockSerializerV1>(new Version(SerializerVersion1Point4), (arg) => new SessionConfigurationBlockSerializerV1(arg, factory));
            factory.RegisterFactory<IStreamSerializer2<UnlockListConfigurationBlock>, SessionConfigurationBlockSerializerV2>(new Version(SerializerVersion1Point5), (arg) => new SessionConfigurationBlockSerializerV2(arg, factory));
            factory.RegisterFactory<IStreamSerializer2<UnlockListConfigurationBlock>, SessionConfigurationBlockSerializerV3>(new Version(SerializerVersion1Point6), (arg) => new SessionConfigurationBlockSerializerV3(arg, factory));
            factory.RegisterFactory<IStreamSerializer2<UnlockListConfigurationBlock>, SessionConfigurationBlockSerializerV4>(new Version(SerializerVersion1Point7), (arg) => new SessionConfigurationBlockSerializerV4(arg, factory));
            factory.RegisterFactory<IStreamSerializer2<UnlockListConfigurationBlock>, SessionConfigurationBlockSerializerV5>(new Version(SerializerVersion1Point9), (arg) => new SessionConfigurationBlockSerializerV5(arg, factory));

            // Version 1.0
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializer>(new Version(SerializerVersion1Point0), args => new BinaryImportExportSerializer(args));
            // The argument is accepted but ignored; the utilities object is built with no
            // parameters.
            factory.RegisterFactory<ISessionImportExportSerializerUtilities, BinaryImportExportSerializerUtilities>(new Version(SerializerVersion1Point0), args => new BinaryImportExportSerializerUtilities());

            // Parameters
            // Version 1.0 - Parameter with no datatype for the constant internal value.
            // (This corresponds to the "UnlockList" serialization.)
            factory.RegisterFactory<IStreamSerializer2<Parameter>, ParameterSerializerV0>(new Version(SerializerVersion1Point0), () => new ParameterSerializerV0());
            // Version 1.2 - Parameter with a single byte datatype for the constant internal value
            // (This corresponds to the serialization of the Beta 2 release.)
            factory.RegisterFactory<IStreamSerializer2<Parameter>, ParameterSerializerV1>(new Version(SerializerVersion1Point2), () => new ParameterSerializerV1());
            // Version 1.3 - Parameter having both fields (internal value data type and external value data type)
            // and Parameter being abstract class instead of interface
            // (This corresponds to the serialization of the RC 1 release.)
            factory.RegisterFactory<IStreamSerializer2<Parameter>, ParameterSerializerV2>(new Version(SerializerVersion1Point3), () => new ParameterSerializerV2());
            // Version 1.9
            // Scalar parameter including raw to eng - This was added in RC4 but SerializationVersion wasn't updated. Update (X-5502) now that we have checked in RA/GA.
            factory.RegisterFactory<IStreamSerializer2<ScalarParameter>, ScalarParameterSerializer>(new Version(SerializerVersion1Point9), () => new ScalarParameterSerializer());
            // Version 1.0
            factory.RegisterFactory<IStreamSerializer2<VirtualParameter>, VirtualParameterSerializerV0>(new Version(SerializerVersion1Point0), () => new VirtualParameterSerializerV0());
            // Version 1.2
            factory.RegisterFactory<IStreamSerializer2<VirtualParameter>, VirtualParameterSerializerV1>(new Version(SerializerVersion1Point2), () => new VirtualParameterSerializerV1());
            // Version 1.3
            factory.RegisterFactory<IStreamSerializer2<VirtualParameter>, VirtualParameterSerializerV2>(new Version(SerializerVersion1Point3), () => new VirtualParameterSerializerV2());
            // Version 1.0
            factory.RegisterFactory<IStreamSerializer2<FunctionParameter>, FunctionParameterSerializerV1>(new Version(SerializerVersion1Point0), () => new FunctionParameterSerializerV1());

            // Binary Serailizer sub-classes.
            // Version 1.0
            factory.RegisterFactory<IStreamSerializer2<IChannel>, BinaryChannelSerializer>(new Version(SerializerVersion1Point0), () => new BinaryChannelSerializer());
            // From here on, creation delegates take no argument. These are registered through the
            // parameterless delegate form, unlike the entries above that pass an argument on to a
            // constructor.
            factory.RegisterFactory<IStreamSerializer2<ApplicationGroup>, BinaryApplicationGroupSerializerV0>(new Version(SerializerVersion1Point0), () => new BinaryApplicationGroupSerializerV0());
            factory.RegisterFactory<IStreamSerializer2<ParameterGroup>, BinaryParameterGroupSerializer>(new Version(SerializerVersion1Point0), () => new BinaryParameterGroupSerializer());
            factory.RegisterFactory<IStreamSerializer2<EventDefinition>, BinaryEventDefinitionSerializer>(new Version(SerializerVersion1Point0), () => new BinaryEventDefinitionSerializer());
            // Registers the same implementation as the 1.0 entry further down under the same
            // interface. Whichever of the two versions a lookup selects, it builds a
            // BinaryErrorDefinitionSerializer.
            factory.RegisterFactory<IStreamSerializer2<ErrorDefinition>, BinaryErrorDefinitionSerializer>(new Version(SerializerVersion1Point7), () => new BinaryErrorDefinitionSerializer());
            factory.RegisterFactory<IStreamSerializer2<TableConversion>, BinaryTableConversionSerializer>(new Version(SerializerVersion1Point0), () => new BinaryTableConversionSerializer());
            factory.RegisterFactory<IStreamSerializer2<TextConversion>, BinaryTextConversionSerializer>(new Version(SerializerVersion1Point0), () => new BinaryTextConversionSerializer());
            factory.RegisterFactory<IStreamSerializer2<RationalConversion>, BinaryRationalConversionSerializer>(new Version(SerializerVersion1Point0), () => new BinaryRationalConversionSerializer());
            factory.RegisterFactory<IStreamSerializer2<FormulaConversion>, BinaryFormulaConversionSerializer>(new Version(SerializerVersion1Point0), () => new BinaryFormulaConversionSerializer());
            // Second formula-conversion registration, at 1.10. Because of integer parsing, a
            // version such as 1.9 is below this entry, while 1.10 and later reach it.
            factory.RegisterFactory<IStreamSerializer2<FormulaConversion>, BinaryFormulaConversionSerializerV1>(new Version(SerializerVersion1Point10), () => new BinaryFormulaConversionSerializerV1());

            // Entities
            factory.RegisterFactory<ISessionEntitiesSerializer, SessionEntitiesSerializer>(new Version(SerializerVersion1Point0), (args) => new SessionEntitiesSerializer(args, factory));
            // The 1.4 entities serializer, like the 1.0 one, is constructed with the shared
            // registry as well as the argument.
            factory.RegisterFactory<ISessionEntitiesSerializer, SessionEntitiesSerializerV1>(new Version(SerializerVersion1Point4), (args) => new SessionEntitiesSerializerV1(args, factory));

            // Lap Data
            factory.RegisterFactory<ISerializer<Lap>, BinaryLapSerializer>(new Version(SerializerVersion1Point0), () => new BinaryLapSerializer());

            // Items
            factory.RegisterFactory<ISerializer<LapDataItem>, BinaryLapItemSerializer>(new Version(SerializerVersion1Point0), () => new BinaryLapItemSerializer());
            // Items, constants, markers and maps use ISerializer<T>, a different interface family
            // from the IStreamSerializer2<T> registrations above. Callers must therefore request
            // the matching interface type.
            factory.RegisterFactory<ISerializer<SessionDataItem>, BinaryItemSerializer>(new Version(SerializerVersion1Point0), () => new BinaryItemSerializer());

            // Constants
            factory.RegisterFactory<ISerializer<Constant>, BinaryConstantSerializer>(new Version(SerializerVersion1Point0), () => new BinaryConstantSerializer());
            // Both constant registrations exist only at 1.0.
            factory.RegisterFactory<ISerializer<LapConstant>, BinaryLapConstantSerializer>(new Version(SerializerVersion1Point0), () => new BinaryLapConstantSerializer());

            // Markers
            factory.RegisterFactory<ISerializer<Marker>, BinaryMarkerSerializer>(new Version(SerializerVersion1Point0), () => new BinaryMarkerSerializer());

            // Maps
            factory.RegisterFactory<ISerializer<LinearMap>, MapSerializer<LinearMap>>(new Version(SerializerVersion1Point0), () => new MapSerializer<LinearMap>(true));
            // The lap map serializers take no constructor argument, whereas the plain map
            // serializers on the neighbouring lines are built with true.
            factory.RegisterFactory<ISerializer<LapLinearMap>, LapMapSerializer<LapLinearMap>>(new Version(SerializerVersion1Point0), () => new LapMapSerializer<LapLinearMap>());
            // Same construction as the linear map entry, with true passed to MapSerializer.
            factory.RegisterFactory<ISerializer<BilinearMap>, MapSerializer<BilinearMap>>(new Version(SerializerVersion1Point0), () => new MapSerializer<BilinearMap>(true));
            // The lap variant of the bilinear map, registered at 1.0 with no constructor argument.
            factory.RegisterFactory<ISerializer<LapBilinearMap>, LapMapSerializer<LapBilinearMap>>(new Version(SerializerVersion1Point0), () => new LapMapSerializer<LapBilinearMap>());

            // Error Definitions
            factory.RegisterFactory<ISerializer<ErrorDefinition>, ErrorDefinitionSerializer>(new Version(SerializerVersion1Point0), () => new ErrorDefinitionSerializer());
            // ErrorDefinition has two registrations here: ISerializer<ErrorDefinition> maps to
            // ErrorDefinitionSerializer, while IStreamSerializer2<ErrorDefinition> maps to
            // BinaryErrorDefinitionSerializer, which is also registered at 1.7 above.
            factory.RegisterFactory<IStreamSerializer2<ErrorDefinition>, BinaryErrorDefinitionSerializer>(new Version(SerializerVersion1Point0), () => new BinaryErrorDefinitionSerializer());

            //Range tracks
            factory.RegisterFactory<IStreamSerializer2<SessionChannelDataTimeRange>, SessionChannelDataTimeRangeSerializer>(new Version(SerializerVersion1Point0), () => new SessionChannelDataTimeRangeSerializer());

            // Data Providers
            factory.RegisterFactory<IStreamSerializer2<Domain.Infrastructure.DataProviders.RowStoreInformation>, RowStoreInformationSerializer>(new Version(SerializerVersion1Point0), () => new RowStoreInformationSerializer());

            // The first of three FilestreamDetails registrations; the 1.2 and 1.8 versions are
            // added further down this method.
            factory.RegisterFactory<IStreamSerializer2<Repositories.Filestream.FilestreamDetails>, FilestreamDetailsSerializerV0>(new Version(SerializerVersion1Point0), () => new FilestreamDetailsSerializerV0());

            // The event serializer is registered only at 1.0, even though its class is named V1.
            factory.RegisterFactory<ISerializer<Event>, EventSerializerV1>(new Version(SerializerVersion1Point0), () => new EventSerializerV1());

            // Version 1.1
            // Lap Data
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializerV1>(new Version(SerializerVersion1Point1), (arg) => new BinaryImportExportSerializerV1(arg));
            // Import-export utilities are registered at 1.0, 1.1, 1.4, 1.5 and 1.9. Each delegate
            // ignores its argument.
            factory.RegisterFactory<ISessionImportExportSerializerUtilities, BinaryImportExportSerializerUtilitiesV1>(new Version(SerializerVersion1Point1), (arg) => new BinaryImportExportSerializerUtilitiesV1());

            // Version 1.4
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializerV2>(new Version(SerializerVersion1Point4), (arg) => new BinaryImportExportSerializerV2(arg));
            // Pairs with the 1.4 import-export serializer registered on the line before.
            factory.RegisterFactory<ISessionImportExportSerializerUtilities, BinaryImportExportSerializerUtilitiesV2>(new Version(SerializerVersion1Point4), (arg) => new BinaryImportExportSerializerUtilitiesV2());
            
            // Version 1.5
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializerV3>(new Version(SerializerVersion1Point5), (arg) => new BinaryImportExportSerializerV3(arg));

            //Version 1.13
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryParameterSpecificImportExportSerializer>(new Version(SerializerVersion1Point13), (arg) => new BinaryParameterSpecificImportExportSerializer());

            // Version 1.5
            factory.RegisterFactory<ISessionImportExportSerializerUtilities, BinaryImportExportSerializerUtilitiesV3>(new Version(SerializerVersion1Point5), (arg) => new BinaryImportExportSerializerUtilitiesV3());

            // Version 1.9
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializerV4>(new Version(SerializerVersion1Point9), (arg) => new BinaryImportExportSerializerV4(arg));
            // The main import-export serializer is registered at 1.0, 1.1, 1.4, 1.5, 1.9, this
            // 1.12 entry, 1.13 and 1.14. The 1.13 entry builds
            // BinaryParameterSpecificImportExportSerializer and ignores the argument.
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializerV5>(new Version(SerializerVersion1Point12), (arg) => new BinaryImportExportSerializerV5(arg));
            // The highest import-export serializer registration, at 1.14. Utilities stop at 1.9,
            // so utilities for 1.12 and 1.14 come from the same set of registered entries as for
            // 1.9.
            factory.RegisterFactory<ISessionImportExportSerializer, BinaryImportExportSerializerV6>(new Version(SerializerVersion1Point14), (arg) => new BinaryImportExportSerializerV6(arg));

            // The last utilities registration, at 1.9.
            factory.RegisterFactory<ISessionImportExportSerializerUtilities, BinaryImportExportSerializerUtilitiesV4>(new Version(SerializerVersion1Point9), (arg) => new BinaryImportExportSerializerUtilitiesV4());

            // Scalar store information has a single registration at 1.9 and none at lower
            // versions.
            factory.RegisterFactory<IStreamSerializer2<Domain.Infrastructure.DataProviders.ScalarDataStoreInformation>, ScalarStoreInformationSerializer>(new Version(SerializerVersion1Point9), () => new ScalarStoreInformationSerializer());

            // Version 1.1
            factory.RegisterFactory<IStreamSerializer2<PRIDETIX.SqlRace.Domain.Infrastructure.RdaSettings>, RdaSettingsSerializerV0>(new Version(SerializerVersion1Point1), (arg) => new RdaSettingsSerializerV0());

            //Version 1.14
            factory.RegisterFactory<IStreamSerializer3, RdaSettingsSerializerV1>(new Version(SerializerVersion1Point14), (arg) => new RdaSettingsSerializerV1());

            // Version 1.2
            factory.RegisterFactory<IStreamSerializer2<Repositories.Filestream.FilestreamDetails>, FilestreamDetailsSerializerV1>(new Version(SerializerVersion1Point2), () => new FilestreamDetailsSerializerV1());

            // Version 1.8
            factory.RegisterFactory<IStreamSerializer2<Repositories.Filestream.FilestreamDetails>, FilestreamDetailsSerializerV2>(new Version(SerializerVersion1Point8), () => new FilestreamDetailsSerializerV2());

            // Binary upgrade
            factory.RegisterFactory<ISessionBinaryImportUpgradeSerializer, SessionBinaryImportUpgradeSerializer>(new Version(SerializerVersion1Point0), (arg) => new SessionBinaryImportUpgradeSerializer(arg));

            // Version 1.11
            factory.RegisterFactory<ISerializer<Repositories.CAN.CanInstance>, CanDataSerializerV0>(new Version(SerializerVersion1Point11), () => new CanDataSerializerV0());

            // Lap is registered at 1.0 and again at 1.15, the highest version any registration in
            // this method uses.
            factory.RegisterFactory<ISerializer<Lap>, BinaryLapSerializerV2>(new Version(SerializerVersion1Point15), () => new BinaryLapSerializerV2());
        }

        /// <summary>
        /// Returns an instance of the supplied type, based on version information.
        /// </summary>
        public static T GetInstance<T>(Version version)
        {
            // Passes the type and version straight to the stored registry. What happens when
            // nothing matches is up to that registry.
            return factory.GetInstance<T>(version);
        }

        /// <summary>
        /// Forwards to the stored registry, so the result reflects that registry's own
        /// registrations, whether it was filled by Initialize() or injected.
        /// </summary>
        internal static Version GetLatestSerializationVersion()
        {
            // Throws NullReferenceException if no Initialize overload has run yet.
            return factory.GetLatestSerializationVersion();
        }
    }
}
