/*
 * Numeric codes for every message type, stored as a ushort so that DataMessage's 16-bit cast loses
 * nothing. The first block takes implicit values counting up from 0, and the later members have
 * explicit values from 1000 up, with MessageBatch at the top. These numbers are what gets written
 * to bytes, so they must stay stable.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public enum MessageEntityType : ushort
    {
        /// <summary>
        /// FindSessions is 0, and each later member of this block is one more than the member
        /// before it; inserting or removing a member here renumbers every member after it, so bytes
        /// written with the old numbering would decode as a different type.
        /// </summary>
        FindSessions,
        FindSessionsResponse,
        SessionSummary,
        DeleteSession,
        RemoveSession,
        UndeleteSession,
        GetSessionAssociates,
        FindDeletedSessions,
        ErrorMessage,
        LoadSession,
        LoadSessionResponse,
        Session,
        AddChannelDataMessage,
        AddRowDataMessage,
        AddSynchroDataMessage,
        SessionConfigurationMessage,
        Parameter,
        VirtualParameter,
        Channel,
        ApplicationGroup,
        ParameterGroup,
        EventDefinition,
        TableConversion,
        RationalConversion,
        FormulaConversion,
        TextConversion,
        XmlElement,
        CreateSessionMessage,
        AddErrorDefinitionMessage,
        RemoveErrorDefinitionMessage,
        EventData,
        GetEventData,
        GetEventDataResponse,
        PdaRequestMessage,
        PdaRequestMessageResponse,
        SessionConfigurationBlock,
        PdaStatisticsMessageResponse,
        PdaStatisticsRequestMessage,
        TimerangeMessageResponse,
        PdaTimerangeRequestMessage,
        PdaSampleRequestMessage,
        PdaSampleRequestMessageResponse,
        AddChannelDataBlockMessage,
        SessionTimerangeRequestMessage,
        SessionDataItem,
        LapDataItem,
        Constant,
        LapConstant,
        Marker,
        SessionEntities,
        Lap,
        LapMessage,
        ConstantMessage,
        LapConstantMessage,
        SessionDataItemMessage,
        MarkerMessage,
        LapDataItemMessage,
        DataItemGetBinaryDataMessageResponse,
        PopulateMapDataMessageResponse,
        AssociationMessage,
        UpdateSessionIdentifierMessage,
        CloseSession,
        AcknowledgementMessage,
        HeartBeatMessage,
        ClientSubscription,
        LinearMap,
        BilinearMap,
        LapLinearMap,
        LapBilinearMap,
        LinearMapMessage,
        BilinearMapMessage,
        LapLinearMapMessage,
        LapBilinearMapMessage,
        EventDataMessage,
        ErrorDefinition,
        ErrorDefinitionMessage,
        StatusChangedMessage,
        EndData,
        SessionStatusRequest,
        SessionStatusResponse,
        ChannelClosingMessage,
        RdaSettings,
        SessionInformationChangedMessage,
        SessionIdentifierChangedMessage,
        FunctionParameter,
        InititialiseFunction,
        Rda2UnlockLists,
        FunctionManagerGetFunctionsRequest,
        FunctionManagerGetFunctionsResponse,
        CreateFilterPdaMessage,
        CloseFilterPdaMessage,
        FunctionManagerGetFunctionRequest,
        FunctionManagerGetFunctionResponse,
        MarkSessionAsTransient,
        GetSessionTransientState,
        AddScalarParameterDataMessage,
        ScalarParameter,
        ResetRowDataMessage,
        ErrorData,
        ErrorDataMessage,
        GetErrorData,
        GetErrorDataResponse,
        SupportedMessagesRequest,
        SupportedMessagesResponse,
        CanData,
        CanDataMessage,
        GetCanData,
        GetCanDataResponse,
        FindSession,
        FindSessionResponse,
        SessionDetailChangedMessage,
        /// <summary>
        /// This member is 111, the last implicit value; a member appended after it would get 112,
        /// well below the explicit block at 1000.
        /// </summary>
        DummyMessageIsVirtualWithoutAppNameSupported,
        
        /// <summary>
        /// From here on, values are explicit, so members can be added anywhere below without
        /// shifting others; 1014 and 1017 to 1039 are unassigned.
        /// </summary>
        ConfigMessage = 1000,
        HandshakeTestMessage = 1001,
        ChannelDataMessage = 1002,
        DataEndMessage = 1003,
        ContinueDistributionMessage = 1004,
        RowDataConfigMessage = 1005,
        EntityBinaryMessage = 1006,
        RowStoreTimeStampMessage = 1007,
        
        RowStoreMissingDataMessage = 1008,
       

        BasicSessionInformationMessage = 1009,
        SessionComparisonMessage = 1010,
        EntityMessage = 1011,
        DistributionStartMessage = 1012,
        DistributionEndMessage = 1013,

        SessionConfiguration = 1015,
        BasicSessionInformation = 1016,

        DistributionInformation = 1040,
        SessionEntityCollection = 1041,
        MissingDataMessage = 1042,

        DistributionTestMessage = 1043,

        FilestreamDataMessage = 1044,
        FilestreamMetaDataMessage = 1045,
        FilestreamRequestMessage = 1046,
        ChannelMetaDataMessage = 1047,
        VersionMessage = 1048,
        
        MappedValuesRequestMessage = 1049,
        MappedValuesResponseMessage = 1050,
        
        SessionCombinedMessage = 1051,

        PdaSamplesCountRequest = 1052,
        PdaSamplesCountResponse = 1053,
        PdaMinimumSampleIntervalRequest = 1054,
        PdaMinimumSampleIntervalResponse = 1055,
        PdaMaximumFrequencyRequest = 1056,
        PdaMaximumFrequencyResponse =  1057,
        PdaMinimumFrequencyRequest = 1058,
        PdaMinimumFrequencyResponse = 1059,
        PdaMaximumSampleIntervalRequest = 1060,
        PdaMaximumSampleIntervalResponse = 1061,

        /// <summary>
        /// 65535 is ushort.MaxValue, the highest code the 16-bit field can hold.
        /// </summary>
        MessageBatch = 65535
    }
}
