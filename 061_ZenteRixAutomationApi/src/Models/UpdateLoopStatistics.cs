/*
 * Holds loop-wide Statistics plus one entry per updateable, both starting as shared empty values
 * so new instances have no null members. Deserialization skips these initializers, so absent
 * members come back null.
 */
using System;
using System.Runtime.Serialization;

namespace ZenteRix.Automation.Api.Models
{
    [DataContract]
    public sealed class UpdateLoopStatistics : ModelBase
    {
        private static readonly UpdateableStatistics[] EmptyUpdateableStatistics = Array.Empty<UpdateableStatistics>();

        public static readonly UpdateLoopStatistics Empty = new UpdateLoopStatistics();

        [DataMember]
        public UpdateableStatistics Statistics { get; set; } = UpdateableStatistics.Empty;

        [DataMember]
        public UpdateableStatistics[] UpdateablesStatistics { get; set; } = EmptyUpdateableStatistics;
    }
}
