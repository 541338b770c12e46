/*
 * Builds one process-wide MessageVersionSerializerFactory and fills it with serializers for binary
 * entities, maps, parameters, conversions and remoting request and response messages. The static
 * constructor creates the factory and passes it to Initialize, so everything is registered before
 * any member can be reached. Plain serializers are registered as ready-made instances, while
 * entity-message and composite serializers are registered as factories that receive the same
 * MessageVersionSerializerFactory, so they can resolve the serializers for their inner parts
 * through it. Callers then look serializers up with a SerializerSelector through GetInstance or
 * TryGetInstance, or read the newest MessageVersion known to the registrations.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    #region Using Directives

    using System;
    using PRIDETIX.SqlRace.Messaging;
    using PRIDETIX.SqlRace.Messaging.Interface;
    using PRIDETIX.SqlRace.Common;
    using PRIDETIX.SqlRace.Domain.Remoting.Serialization;
    using PRIDETIX.SqlRace.Domain.Serialization;
    using PRIDETIX.SqlRace.Domain.Remoting;
    using Repositories.CAN;

    #endregion

    /// <summary>
    /// Static facade over a single shared factory; every static member forwards to the same
    /// SerializerFactory instance, so registrations made here are visible to every caller in the
    /// process.
    /// </summary>
    internal static class MessageSerializerFactory
    {
        /// <summary>
        /// Assigned exactly once in the static constructor and readonly afterwards, so the
        /// reference cannot be swapped; the registrations inside it are what all lookups depend on.
        /// </summary>
        private static readonly MessageVersionSerializerFactory SerializerFactory;

        /// <summary>
        /// Initializes static members of the <see cref="MessageSerializerFactory"/> class.
        /// </summary>
        static MessageSerializerFactory()
        {
            // The field must be assigned before Initialize runs, because Initialize ends by
            // calling GetLatestSerializationVersion, which reads this field; reversing the order
            // would make that call read null.
            SerializerFactory = new MessageVersionSerializerFactory();

            // The CLR runs a static constructor once, before the first access to any static
            // member, and guards it so concurrent first callers wait; if anything in Initialize
            // throws, the type fails to initialize and later uses of this class throw
            // TypeInitializationException instead of working with a partly filled factory.
            Initialize(SerializerFactory);
        }

        /// <summary>
        /// Gives the same instance used by GetInstance and TryGetInstance, so code in this assembly
        /// that registers more serializers through it changes what every other lookup resolves.
        /// </summary>
        internal static MessageVersionSerializerFactory Factory
        {
            get
            {
                return SerializerFactory;
            }
        }

        /// <summary>
        /// Initializes the specified factory.
        /// </summary>
        /// <param name="factory">The factory.</param>
        private static void Initialize(MessageVersionSerializerFactory factory)
        {
            // Each serializer here is constructed once and shared by every lookup that resolves to
            // it. None of them receives the factory, so none of them can resolve nested
            // serializers through it. Several message kinds appear more than once with V0, V1 and
            // later suffixes; all variants are registered side by side, and the version carried in
            // the SerializerSelector is what distinguishes them at lookup.
            factory.RegisterInstance(new BinaryLapSerializer());
            factory.RegisterInstance(new BinaryItemSerializer());
            factory.RegisterInstance(new BinaryLapItemSerializer());
            factory.RegisterInstance(new BinaryConstantSerializer());
            factory.RegisterInstance(new BinaryLapConstantSerializer());
            factory.RegisterInstance(new BinaryMarkerSerializer());
            // MapSerializer<LinearMap> and MapSerializer<BilinearMap> are different closed generic
            // types, so each map kind needs its own registration; the same holds for the two
            // LapMapSerializer registrations below.
            factory.RegisterInstance(new MapSerializer<LinearMap>());
            factory.RegisterInstance(new MapSerializer<BilinearMap>());
            factory.RegisterInstance(new LapMapSerializer<LapLinearMap>());
            factory.RegisterInstance(new LapMapSerializer<LapBilinearMap>());
            factory.RegisterInstance(new EventSerializerV1());
            factory.RegisterInstance(new BinaryErrorDefinitionSerializer());
            // Parameter serializers V0, V1 and V2 coexist, so a selector asking for an older
            // message version can still be served alongside newer ones.
            factory.RegisterInstance(new ParameterSerializerV0());
            factory.RegisterInstance(new ParameterSerializerV1());
            factory.RegisterInstance(new ParameterSerializerV2());
            factory.RegisterInstance(new ScalarParameterSerializer());
            factory.RegisterInstance(new VirtualParameterSerializerV0());
            factory.RegisterInstance(new VirtualParameterSerializerV1());
            factory.RegisterInstance(new VirtualParameterSerializerV2());
            factory.RegisterInstance(new BinaryChannelSerializer());
            factory.RegisterInstance(new BinaryApplicationGroupSerializerV0());
            factory.RegisterInstance(new BinaryApplicationGroupSerializerV1());
            factory.RegisterInstance(new BinaryParameterGroupSerializer());
            factory.RegisterInstance(new BinaryEventDefinitionSerializer());
            factory.RegisterInstance(new BinaryTableConversionSerializer());
            factory.RegisterInstance(new BinaryTextConversionSerializer());
            factory.RegisterInstance(new BinaryRationalConversionSerializer());
            factory.RegisterInstance(new BinaryFormulaConversionSerializer());
            factory.RegisterInstance(new BinaryFormulaConversionSerializerV1());
            // From here on the instances cover remoting messages, usually as a request serializer
            // paired with a response serializer, each possibly in several versions.
            factory.RegisterInstance(new SessionStatusRequestMessageSerializer());
            factory.RegisterInstance(new SessionStatusRequestMessageSerializerV1());
            factory.RegisterInstance(new SessionStatusResponseMessageSerializer());
            factory.RegisterInstance(new ErrorMessageSerializer());
            factory.RegisterInstance(new AcknowledgementMessageSerializer());
            factory.RegisterInstance(new ClientSubscriptionMessageSerializerV0());
            factory.RegisterInstance(new ClientSubscriptionMessageSerializerV1());
            factory.RegisterInstance(new ClientSubscriptionMessageSerializerV2());
            factory.RegisterInstance(new ClientSubscriptionMessageSerializerV3());
            factory.RegisterInstance(new FindDeletedSessionsMessageSerializer());
            factory.RegisterInstance(new GetSessionAssociatesMessageSerializer());
            factory.RegisterInstance(new GetSessionAssociatesMessageSerializerV2());
            factory.RegisterInstance(new GetSessionAssociatesMessageSerializerV3());
            factory.RegisterInstance(new DeleteSessionMessageSerializer());
            factory.RegisterInstance(new DeleteSessionMessageSerializerV2());
            factory.RegisterInstance(new UndeleteSessionMessageSerializer());
            factory.RegisterInstance(new UndeleteSessionMessageSerializerV2());
            factory.RegisterInstance(new RemoveSessionMessageSerializer());
            factory.RegisterInstance(new RemoveSessionMessageSerializerV2());
            factory.RegisterInstance(new FindSessionMessageSerializer());
            factory.RegisterInstance(new FindSessionsMessageSerializer());
            factory.RegisterInstance(new FindSessionsMessageSerializerV2());
            factory.RegisterInstance(new LoadSessionMessageSerializerV0());
            factory.RegisterInstance(new CreateSessionMessageSerializer());
            factory.RegisterInstance(new CreateSessionMessageSerializerV2());
            factory.RegisterInstance(new CreateSessionMessageSerializerV3());
            factory.RegisterInstance(new FunctionInitialisationSerialiser());
            factory.RegisterInstance(new PopulateMapDataMessageResponseSerializer());
            factory.RegisterInstance(new GetEventDataMessageSerializer());
            factory.RegisterInstance(new GetEventDataMessageSerializerV1());
            // PDA request serializer versions are registered in more than one place in this list
            // (V1, V2, V3 to V5 further down); their position in the list does not decide which is
            // chosen, the selector does.
            factory.RegisterInstance(new PdaRequestMessageSerializer());
            factory.RegisterInstance(new PdaRequestMessageResponseSerializer());
            factory.RegisterInstance(new PdaRequestMessageResponseSerializerV2());
            factory.RegisterInstance(new PdaStatisticsRequestMessageSerializer());
            factory.RegisterInstance(new PdaStatisticsRequestMessageSerializerV2());
            factory.RegisterInstance(new PdaStatisticsRequestMessageSerializerV3());
            factory.RegisterInstance(new PdaStatisticsRequestResponseSerializer());
            factory.RegisterInstance(new PdaStatisticsRequestResponseSerializerV2());
            factory.RegisterInstance(new PdaStatisticsRequestResponseSerializerV3());
            factory.RegisterInstance(new PdaStatisticsRequestResponseSerializerV4());
            factory.RegisterInstance(new PdaTimerangeRequestMessageSerializer());
            factory.RegisterInstance(new PdaTimerangeRequestMessageSerializerV1());
            factory.RegisterInstance(new TimerangeRequestResponseSerializer());
            factory.RegisterInstance(new PdaSampleRequestMessageSerializer());
            factory.RegisterInstance(new PdaSampleRequestMessageSerializerV1());
            factory.RegisterInstance(new PdaSampleRequestResponseSerializer());
            factory.RegisterInstance(new AddChannelDataMessageSerializer());
            factory.RegisterInstance(new AddRowDataMessageSerializer());
            factory.RegisterInstance(new AddRowDataMessageSerializerV1());  
            factory.RegisterInstance(new AddSynchroDataMessageSerializer());
            factory.RegisterInstance(new AddChannelDataBlockMessageSerializer());
            factory.RegisterInstance(new SessionTimerangeRequestMessageSerializer());
            factory.RegisterInstance(new SessionTimerangeRequestMessageSerializerV1());
            factory.RegisterInstance(new DataItemGetBinaryDataMessageResponseSerializer());
            factory.RegisterInstance(new SessionAssociationMessageSerializer2());
            factory.RegisterInstance(new SessionAssociationMessageSerializer2V1());
            factory.RegisterInstance(new UpdateSessionIdentifierMessageSerializer());
            factory.RegisterInstance(new CloseSessionMessageSerializer());
            factory.RegisterInstance(new CloseSessionMessageSerializerV2());
            factory.RegisterInstance(new CloseSessionMessageSerializerV3());
            factory.RegisterInstance(new EndDataMessageSerializer());
            factory.RegisterInstance(new ChannelClosingMessageSerializer());
            factory.RegisterInstance(new HeartBeatMessageSerializer());
            factory.RegisterInstance(new SessionStatusChangedMessageSerializer());
            factory.RegisterInstance(new SessionInformationChangedMessageSerializer());
            factory.RegisterInstance(new SessionInformationChangedMessageSerializerV1());
            factory.RegisterInstance(new SessionIdentifierChangedMessageSerializer());
            // Later versions of messages listed earlier are added here; removing any of these
            // lines drops support for that message version without affecting the other versions of
            // the same message.
            factory.RegisterInstance(new PdaRequestMessageSerializerV1());
            factory.RegisterInstance(new RdaSettingsSerializerV0());
            factory.RegisterInstance(new LoadSessionMessageSerializerV2());
            factory.RegisterInstance(new LoadSessionMessageSerializerV3());
            factory.RegisterInstance(new PdaRequestMessageSerializerV2());
            factory.RegisterInstance(new MappedValuesRequestMessageSerializer());
            factory.RegisterInstance(new MappedValuesRequestMessageSerializerV1());
            factory.RegisterInstance(new MappedValuesResponseMessageSerializer());
            factory.RegisterInstance(new SessionCombinedMessageSerializer());
            factory.RegisterInstance(new PdaSamplesCountRequestSerializer());
            factory.RegisterInstance(new PdaSamplesCountRequestSerializerV1());  
            factory.RegisterInstance(new PdaSamplesCountResponseSerializer());
            factory.RegisterInstance(new PdaMaximumSampleIntervalRequestSerialiser());
            factory.RegisterInstance(new PdaMaximumSampleIntervalResponseSerialiser());
            factory.RegisterInstance(new PdaMinimumSampleIntervalRequestSerialiser());
            factory.RegisterInstance(new PdaMinimumSampleIntervalRequestSerialiserV1());
            factory.RegisterInstance(new PdaMinimumSampleIntervalResponseSerialiser());
            factory.RegisterInstance(new PdaRequestMessageSerializerV3());
            factory.RegisterInstance(new PdaRequestMessageSerializerV4());
            factory.RegisterInstance(new PdaRequestMessageSerializerV5());
            factory.RegisterInstance(new FunctionParameterSerializerV1());
            factory.RegisterInstance(new Rda2UnlockListSerializerV0());
            factory.RegisterInstance(new GetSessionTransientStateSerializerV0());
            factory.RegisterInstance(new MarkSessionAsTransientSerializerV0());
            factory.RegisterInstance(new MarkSessionAsTransientSerializerV1());
            factory.RegisterInstance(new AddScalarDataMessageSerializer());
            factory.RegisterInstance(new ResetRowDataMessageSerializer());
            factory.RegisterInstance(new ResetRowDataMessageSerializerV1());
            factory.RegisterInstance(new SupportedMessagesRequestSerializer());
            factory.RegisterInstance(new SupportedMessagesResponseSerializer());
            factory.RegisterInstance(new FunctionManagerGetFunctionsSerializer());
            factory.RegisterInstance(new FunctionManagerGetFunctionsResponseSerializer());
            factory.RegisterInstance(new CreateFilterPdaMessageSerialiserV0());
            factory.RegisterInstance(new CloseFilterPdaMessageSerialiserV0());
            factory.RegisterInstance(new FunctionManagerGetFunctionMessageSerializer());
            factory.RegisterInstance(new FunctionManagerGetFunctionResponseSerializer());
            factory.RegisterInstance(new ErrorSerializerV0());
            factory.RegisterInstance(new GetErrorDataMessageSerializerV0());
            factory.RegisterInstance(new GetErrorDataMessageSerializerV1());
            factory.RegisterInstance(new ErrorSerializerV1());
            factory.RegisterInstance(new CanDataSerializerV0());
            factory.RegisterInstance(new GetCanDataMessageSerializerV0());
            factory.RegisterInstance(new GetCanDataMessageSerializerV1());
            factory.RegisterInstance(new DummyMessageIsVirtualWithoutAppNameSupportedSerializer());
            // BinaryLapSerializerV2 is registered next to the BinaryLapSerializer near the top, so
            // both lap formats remain resolvable.
            factory.RegisterInstance(new BinaryLapSerializerV2());
            factory.RegisterInstance(new PdaMaximumFrequencyRequestSerialiser());
            factory.RegisterInstance(new PdaMaximumFrequencyResponseSerialiser());
            factory.RegisterInstance(new PdaMinimumFrequencyRequestSerialiser());
            factory.RegisterInstance(new PdaMinimumFrequencyResponseSerialiser());

            // Entity serializer factories.
            factory.RegisterFactory(new EntityMessageSerializer<Lap>(MessageEntityType.LapMessage, factory, MessageEntityType.Lap, MessageVersion.Version0));
            // Entity message serializers take, in order, the message entity type they produce, the
            // factory itself, the inner entity type they wrap and the MessageVersion they are
            // registered for. Passing the factory lets each one look up the serializer for its
            // inner entity when it runs, which is why every instance registration above has to be
            // in place within the same Initialize call.
            factory.RegisterFactory(new EntityMessageSerializer<SessionDataItem>(MessageEntityType.SessionDataItemMessage, factory, MessageEntityType.SessionDataItem, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<LapDataItem>(MessageEntityType.LapDataItemMessage, factory, MessageEntityType.LapDataItem, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<Constant>(MessageEntityType.ConstantMessage, factory, MessageEntityType.Constant, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<LapConstant>(MessageEntityType.LapConstantMessage, factory, MessageEntityType.LapConstant, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<Marker>(MessageEntityType.MarkerMessage, factory, MessageEntityType.Marker, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<LinearMap>(MessageEntityType.LinearMapMessage, factory, MessageEntityType.LinearMap, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<LapLinearMap>(MessageEntityType.LapLinearMapMessage, factory, MessageEntityType.LapLinearMap, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<BilinearMap>(MessageEntityType.BilinearMapMessage, factory, MessageEntityType.BilinearMap, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<LapBilinearMap>(MessageEntityType.LapBilinearMapMessage, factory, MessageEntityType.LapBilinearMap, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<Event>(MessageEntityType.EventDataMessage, factory, MessageEntityType.EventData, MessageVersion.Version0));
            factory.RegisterFactory(new EntityMessageSerializer<ErrorDefinition>(MessageEntityType.ErrorDefinitionMessage, factory, MessageEntityType.ErrorDefinition, MessageVersion.Version0));

            // The same twelve entity pairs are registered again with EntityMessageSerializerV1 at
            // Version20; for example Lap has EntityMessageSerializer<Lap> at Version0 and
            // EntityMessageSerializerV1<Lap> at Version20, so a selector's version decides which
            // of the two handles a lap message.
            factory.RegisterFactory(new EntityMessageSerializerV1<Lap>(MessageEntityType.LapMessage, factory, MessageEntityType.Lap, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<SessionDataItem>(MessageEntityType.SessionDataItemMessage, factory, MessageEntityType.SessionDataItem, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<LapDataItem>(MessageEntityType.LapDataItemMessage, factory, MessageEntityType.LapDataItem, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<Constant>(MessageEntityType.ConstantMessage, factory, MessageEntityType.Constant, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<LapConstant>(MessageEntityType.LapConstantMessage, factory, MessageEntityType.LapConstant, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<Marker>(MessageEntityType.MarkerMessage, factory, MessageEntityType.Marker, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<LinearMap>(MessageEntityType.LinearMapMessage, factory, MessageEntityType.LinearMap, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<LapLinearMap>(MessageEntityType.LapLinearMapMessage, factory, MessageEntityType.LapLinearMap, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<BilinearMap>(MessageEntityType.BilinearMapMessage, factory, MessageEntityType.BilinearMap, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<LapBilinearMap>(MessageEntityType.LapBilinearMapMessage, factory, MessageEntityType.LapBilinearMap, MessageVersion.Version20));
            // Event is paired with MessageEntityType.EventDataMessage and
            // MessageEntityType.EventData, not with names spelled Event, matching the Version0
            // registration above.
            factory.RegisterFactory(new EntityMessageSerializerV1<Event>(MessageEntityType.EventDataMessage, factory, MessageEntityType.EventData, MessageVersion.Version20));            
            factory.RegisterFactory(new EntityMessageSerializerV1<ErrorDefinition>(MessageEntityType.ErrorDefinitionMessage, factory, MessageEntityType.ErrorDefinition, MessageVersion.Version20));

            // Composite serializer factories.
            factory.RegisterFactory(new SessionEntitiesSerializer(factory, MessageVersion.Version0));
            // Composite serializers receive the factory so they can resolve the serializers for
            // the pieces they contain; each is registered with the version from which it applies.
            factory.RegisterFactory(new GetEventDataMessageResponseSerializer(factory, MessageVersion.Version0));
            factory.RegisterFactory(new SessionSummarySerializer(factory, MessageVersion.Version0));
            // SessionSummarySerializer at Version0 and SessionSummarySerializerV2 at Version29
            // cover the same kind of content for different version ranges.
            factory.RegisterFactory(new SessionSummarySerializerV2(factory, MessageVersion.Version29));
            factory.RegisterFactory(new FindSessionMessageResponseSerializer(factory, MessageVersion.Version21));
            factory.RegisterFactory(new FindSessionsMessageResponseSerializer(factory, MessageVersion.Version0));
            factory.RegisterFactory(new SessionConfigurationBlockSerializer(factory, MessageVersion.Version0));
            // Configuration block serializers step through Version0, Version8, Version10 and
            // Version12, each newer class registered at the version where its format begins.
            factory.RegisterFactory(new SessionConfigurationBlockSerializerV3(factory, MessageVersion.Version8));
            factory.RegisterFactory(new SessionConfigurationBlockSerializerV4(factory, MessageVersion.Version10));
            factory.RegisterFactory(new SessionConfigurationBlockSerializerV5(factory, MessageVersion.Version12));
            factory.RegisterFactory(new SessionConfigurationMessageSerializer(factory, MessageVersion.Version0));
            // Session serializers step through Version0, Version1, Version7 and Version22 in the
            // same way; for a selector asking for Version10, the candidates registered at or below
            // it are V0, V1 and V2, the one at Version22 being newer.
            factory.RegisterFactory(new SessionSerializerV0(factory, MessageVersion.Version0));
            factory.RegisterFactory(new SessionSerializerV1(factory, MessageVersion.Version1));
            factory.RegisterFactory(new SessionSerializerV2(factory, MessageVersion.Version7));
            factory.RegisterFactory(new SessionSerializerV3(factory, MessageVersion.Version22));
            factory.RegisterFactory(new LoadSessionMessageResponseSerializer3(factory, MessageVersion.Version0));
            
            // ErrorData and CanInstance entity messages begin at Version15 and Version19 rather
            // than Version0, so no entity-message serializer for them is registered below those
            // versions.
            factory.RegisterFactory(new EntityMessageSerializer<ErrorData>(MessageEntityType.ErrorDataMessage, factory, MessageEntityType.ErrorData, MessageVersion.Version15)); 
            // The generic argument CanInstance is paired with MessageEntityType.CanDataMessage and
            // MessageEntityType.CanData; the enum names differ from the class name.
            factory.RegisterFactory(new EntityMessageSerializer<CanInstance>(MessageEntityType.CanDataMessage, factory, MessageEntityType.CanData, MessageVersion.Version19)); 

            // As with the other entities, the V1 entity-message serializers for ErrorData and
            // CanInstance take over at Version20.
            factory.RegisterFactory(new EntityMessageSerializerV1<ErrorData>(MessageEntityType.ErrorDataMessage, factory, MessageEntityType.ErrorData, MessageVersion.Version20));
            factory.RegisterFactory(new EntityMessageSerializerV1<CanInstance>(MessageEntityType.CanDataMessage, factory, MessageEntityType.CanData, MessageVersion.Version20));

            // Error data responses get V0 at Version15 and V1 at Version16; CAN data responses
            // have a single serializer starting at Version19, the version at which the CAN entity
            // message above is also registered.
            factory.RegisterFactory(new GetErrorDataResponseMessageSerializerV0(factory, MessageVersion.Version15));
            factory.RegisterFactory(new GetErrorDataResponseMessageSerializerV1(factory, MessageVersion.Version16));
            factory.RegisterFactory(new GetCanDataMessageResponseSerializerV0(factory, MessageVersion.Version19));

            // Logged after the last registration, so the reported version reflects the complete
            // set registered in this method.
            Log.Debug("MessageSerializerFactory - Latest Serialization Version: [{0}]", GetLatestSerializationVersion());
        }

        /// <summary>
        /// Gets an instance based on contractInfo. Fails if there is not a valid match.
        /// </summary>
        /// <param name="contractInfo">The contract info, including desired version.</param>
        /// <typeparam name="T">The type being requested (the generic constraint is ISelectableSerializer)</typeparam>
        /// <returns>A fully configured object.</returns>
        public static T GetInstance<T>(SerializerSelector contractInfo) where T : ISelectableSerializer
        {
            // Delegates to the shared factory; per its contract it fails when no registered
            // serializer matches the selector, so use it only where a match is required.
            return SerializerFactory.GetInstance<T>(contractInfo);
        }

        /// <summary>
        /// Attempts to locate an appropriate object.
        /// </summary>
        /// <param name="contractInfo">The contract info, including desired version.</param>
        /// <param name="result">The result if the method succeeds.</param>
        /// <typeparam name="T">The type being requested (the generic constraint is ISelectableSerializer)</typeparam>
        /// <returns>True/False.</returns>
        public static bool TryGetInstance<T>(SerializerSelector contractInfo, out T result) where T : ISelectableSerializer
        {
            // Non-failing counterpart of GetInstance: returns false when nothing matches, letting
            // callers fall back without handling a failure.
            return SerializerFactory.TryGetInstance<T>(contractInfo, out result);
        }

        /// <summary>
        /// Reads the value from the shared factory at call time, so it reflects every registration
        /// made so far, including any added through the Factory property after Initialize.
        /// </summary>
        public static MessageVersion GetLatestSerializationVersion()
        {
            return SerializerFactory.GetLatestSerializationVersion();
        }
    }
}
