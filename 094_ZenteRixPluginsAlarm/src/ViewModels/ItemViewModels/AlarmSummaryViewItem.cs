/*
 * Takes a snapshot of one alarm trigger for a summary list. The name, Guid, priority, time, value
 * and session identifiers are read once from the trigger data in the constructor, and the session
 * display names come from the caller. Equality uses the alarm Guid, both session identifiers, the
 * time and the value. It leaves out Id, the names, Lap and Priority, so two items built from the
 * same trigger compare equal.
 */
using System;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels
{
    internal sealed class AlarmSummaryViewItem : IEquatable<AlarmSummaryViewItem>
    {
        public AlarmSummaryViewItem([NotNull] IAlarmTriggeredData data, string compositeSessionContainerDisplayName, string compositeSessionDisplayName)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // A new Guid is made per instance, so Id tells instances apart even when Equals says
            // they match.
            Id = Guid.NewGuid();
            AlarmTriggeredData = data;
            AlarmName = data.AlarmDefinition.Name;
            AlarmGuid = data.AlarmDefinition.Guid;
            // The nanosecond time is turned into display text relative to the session epoch with 3
            // as the precision argument, and the raw value is kept in TimeNS for comparison.
            Time = data.TimeNs.ToTimeString(data.SessionEpoch, 3);
            TimeNS = data.TimeNs;
            Value = data.Value;
            CompositeSessionContainerIdentifier = data.CompositeSessionContainerIdentifier;
            CompositeSessionInstanceIdentifier = data.CompositeSessionIdentifier;
            CompositeSessionContainerDisplayName = compositeSessionContainerDisplayName;
            // The caller's session display name is stored in CompositeSessionIdentifier, while the
            // identifier object goes to CompositeSessionInstanceIdentifier.
            CompositeSessionIdentifier = compositeSessionDisplayName;
            Priority = data.AlarmDefinition.Priority;
        }

        public Guid Id { get; }

        public Guid AlarmGuid { get; }

        public string AlarmName { get; set; }

        public IAlarmTriggeredData AlarmTriggeredData { get; }

        public string CompositeSessionContainerDisplayName { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public string CompositeSessionIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public string Lap { get; set; }

        public PriorityType Priority { get; set; }

        public string Time { get; }

        public long TimeNS { get; }

        public double Value { get; }

        /// <summary>
        /// Value uses a difference below double.Epsilon, so for ordinary numbers this works like
        /// exact equality. Mutable AlarmName, Lap and Priority are left out, so changing them never
        /// changes equality or the hash.
        /// </summary>
        public bool Equals(AlarmSummaryViewItem other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Equals(AlarmGuid, other.AlarmGuid) &&
                   CompositeSessionContainerIdentifier.Equals(other.CompositeSessionContainerIdentifier) &&
                   TimeNS == other.TimeNS && Math.Abs(Value - other.Value) < double.Epsilon &&
                   CompositeSessionInstanceIdentifier.Equals(other.CompositeSessionInstanceIdentifier);
        }

        /// <summary>
        /// Requires the exact runtime type before using the typed comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((AlarmSummaryViewItem) obj);
        }

        /// <summary>
        /// The hash uses CompositeSessionInstanceIdentifier, the same identifier that Equals
        /// compares. 397 is a prime multiplier that mixes the
        /// fields, and unchecked lets the products wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = AlarmGuid.GetHashCode();
                hashCode = (hashCode * 397) ^ CompositeSessionContainerIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ CompositeSessionInstanceIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeNS.GetHashCode();
                hashCode = (hashCode * 397) ^ Value.GetHashCode();
                return hashCode;
            }
        }
    }
}
