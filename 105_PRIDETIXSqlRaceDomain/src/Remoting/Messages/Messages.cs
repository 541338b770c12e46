/*
 * Defines byte-backed enums used by remoting messages: item action kinds, single or min-max sample
 * types, messaging error kinds and mapping request targets.
 */
using SELNEVO.Core;
using SELNEVO.Configuration;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Because the enum is byte-backed, each value fits in one byte. The members take implicit
    /// values starting at 0, so reordering them changes their numbers.
    /// </summary>
    internal enum ItemActionType : byte
    {
        Add,
        Update,
        Remove,
        RemoveAll,
        ReadBinary,
        PopulateMapData
    }

    internal enum SampleType : byte
    {
        SingleValue,
        MinMaxValues
    }

    internal enum MessagingErrorType : byte
    {
        MessageProcessingException,
        MessageTypeNotSupported,
        InvalidPdaRequestType,
        InvalidMessageActionType,
        Defect,
        NotFound,
        Authorization,
        AccessControlNotAuthorized
    }

    /// <summary>
    /// Selects whether a mapping request concerns timestamps or values.
    /// </summary>
    internal enum MappingRequestType : byte
    {
        Timestamps,
        Values
    }
}
