/*
 * Numbers the kinds of remoting message and entity as 16-bit codes: members with no explicit value
 * take consecutive numbers from 0 in declaration order, so FindSessions is 0, FindSessionsResponse
 * 1 and SessionSummary 2, while MessageBatch alone is fixed at the top of the range.
 */
using System;

// ReSharper disable InconsistentNaming

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The ushort base holds values from 0 to 65535, and the implicitly numbered members reach only
    /// 79.
    /// </summary>
    internal enum MessageEntityType : ushort
    {
        /// <summary>
        /// Adding, removing or reordering a member before MessageBatch changes the number of every
        /// implicit member that follows it.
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
        SessionConfiguration,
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
        /// <summary>
        /// Counting on from FindSessions at 0, EndData is 77 and SessionStatusResponse, the last
        /// implicit member, is 79.
        /// </summary>
        EndData,
        SessionStatusRequest,
        SessionStatusResponse,
        /// <summary>
        /// Pinned to 65535 so its value stays put when members are added before it.
        /// </summary>
        MessageBatch = UInt16.MaxValue
    }
}
