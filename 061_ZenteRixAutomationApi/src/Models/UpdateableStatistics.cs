/*
 * Per-updateable timing and backlog figures: max, mean, moving max and moving mean for execution
 * time as doubles and for pending work count as ints, plus overruns, the current pending count,
 * name, instance id and state.
 */
using System;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models
{
    [DataContract]
    public sealed class UpdateableStatistics : ModelBase
    {
        /// <summary>
        /// Shared instance with a Guid.Empty id, zero figures and a null Name; UpdateLoopStatistics
        /// starts its Statistics with it.
        /// </summary>
        public static readonly UpdateableStatistics Empty = new UpdateableStatistics();

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public double MaxExecutionTime { get; set; }

        [DataMember]
        public int MaxPendingWorkCount { get; set; }

        [DataMember]
        public double MeanExecutionTime { get; set; }

        [DataMember]
        public int MeanPendingWorkCount { get; set; }

        [DataMember]
        public double MovingMaxExecutionTime { get; set; }

        [DataMember]
        public int MovingMaxPendingWorkCount { get; set; }

        [DataMember]
        public double MovingMeanExecutionTime { get; set; }

        [DataMember]
        public int MovingMeanPendingWorkCount { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Overruns { get; set; }

        /// <summary>
        /// The current count is a long, while every derived pending-work figure above is an int.
        /// </summary>
        [DataMember]
        public long PendingWorkCount { get; set; }

        [DataMember]
        public UpdateableState State { get; set; }
    }
}
