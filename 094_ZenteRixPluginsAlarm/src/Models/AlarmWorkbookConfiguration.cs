/*
 * Defines the workbook-stored form of alarm settings as a list of per-definition entries and a
 * list of per-group entries, each holding a Guid and three evaluation flags. CreateFromGroup and
 * CreateFromDefinition build entries from live objects. Equality on the whole configuration
 * ignores list order: it sorts both sides by Guid, then compares element by element using the
 * entry types' own Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmWorkbookConfiguration : IEquatable<AlarmWorkbookConfiguration>
    {
        /// <summary>
        /// Both lists start empty rather than null, though their setters accept null.
        /// </summary>
        public AlarmWorkbookConfiguration()
        {
            this.GroupConfigurations = new List<AlarmGroupWorkbookConfiguration>();
            this.DefinitionConfigurations = new List<AlarmDefinitionWorkbookConfiguration>();
        }

        public List<AlarmDefinitionWorkbookConfiguration> DefinitionConfigurations { get; set; }

        public List<AlarmGroupWorkbookConfiguration> GroupConfigurations { get; set; }

        public bool Equals(AlarmWorkbookConfiguration other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Each list matches when Equals finds the same reference or both null, or when both
            // have the same positive count and equal entries after ordering by Guid. For example,
            // [B, A] against [A, B] sorts both to [A, B] and matches. Two separate empty lists
            // fail the Count > 0 test, and a null list against a non-null one fails both tests.
            return (Equals(this.DefinitionConfigurations, other.DefinitionConfigurations)
                    || (this.DefinitionConfigurations?.Count == other.DefinitionConfigurations?.Count
                        && this.DefinitionConfigurations?.Count > 0
                        && this.DefinitionConfigurations.OrderBy(x => x.Guid).SequenceEqual(other.DefinitionConfigurations.OrderBy(x => x.Guid))))
                    && (Equals(this.GroupConfigurations, other.GroupConfigurations)
                    || (this.GroupConfigurations?.Count == other.GroupConfigurations?.Count && this.GroupConfigurations?.Count > 0
                        && this.GroupConfigurations.OrderBy(x => x.Guid).SequenceEqual(other.GroupConfigurations.OrderBy(x => x.Guid))));
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The pattern match rejects other types, then defers to the typed comparison.
            return obj is AlarmWorkbookConfiguration configuration && this.Equals(configuration);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the two lists' own hash codes, with 0 for a null list, using the 397
                // multiply-and-xor step.
                var hashCode = (this.DefinitionConfigurations != null ? this.DefinitionConfigurations.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.GroupConfigurations != null ? this.GroupConfigurations.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Group entry whose flags are nullable like AlarmGroup's, so null is stored and compared as
    /// its own value.
    /// </summary>
    internal sealed class AlarmGroupWorkbookConfiguration : IEquatable<AlarmGroupWorkbookConfiguration>
    {
        public bool? EvaluateForLive { get; set; }

        public bool? EvaluateForManual { get; set; }

        public bool? EvaluateForLoadSession { get; set; }

        public Guid Guid { get; set; }

        public bool Equals(AlarmGroupWorkbookConfiguration other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Static object.Equals boxes the nullable flags, so null equals null and differs from
            // both true and false.
            return Equals(this.EvaluateForLive, other.EvaluateForLive)
                && Equals(this.EvaluateForManual, other.EvaluateForManual)
                && Equals(this.EvaluateForLoadSession, other.EvaluateForLoadSession)
                && this.Guid.Equals(other.Guid);
        }

        /// <summary>
        /// Copies the group's Guid and three flags at call time; later changes to the group do not
        /// reach this entry.
        /// </summary>
        public static AlarmGroupWorkbookConfiguration CreateFromGroup(AlarmGroup group)
        {
            return new AlarmGroupWorkbookConfiguration
            {
                Guid = group.Guid,
                EvaluateForLive = group.EvaluateForLive,
                EvaluateForLoadSession = group.EvaluateForLoadSession,
                EvaluateForManual = group.EvaluateForManual,
            };
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is AlarmGroupWorkbookConfiguration configuration && this.Equals(configuration);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null flag hashes to 0, the same as false, so null and false hash alike while
                // still comparing unequal.
                var hashCode = this.EvaluateForLive.GetHashCode();
                hashCode = (hashCode * 397) ^ this.EvaluateForManual.GetHashCode();
                hashCode = (hashCode * 397) ^ this.EvaluateForLoadSession.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Guid.GetHashCode();
                return hashCode;
            }
        }
    }

    /// <summary>
    /// Definition entry whose flags are plain bool, so unlike the group entry it cannot hold null.
    /// </summary>
    internal sealed class AlarmDefinitionWorkbookConfiguration : IEquatable<AlarmDefinitionWorkbookConfiguration>
    {
        public bool EvaluateForLive { get; set; }

        public bool EvaluateForManual { get; set; }

        public bool EvaluateForLoadSession { get; set; }

        public Guid Guid { get; set; }

        public bool Equals(AlarmDefinitionWorkbookConfiguration other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            return this.EvaluateForLive == other.EvaluateForLive
                && this.EvaluateForManual == other.EvaluateForManual
                && this.EvaluateForLoadSession == other.EvaluateForLoadSession
                && this.Guid.Equals(other.Guid);
        }

        /// <summary>
        /// Snapshot of the definition's Guid and flags at the time of the call.
        /// </summary>
        public static AlarmDefinitionWorkbookConfiguration CreateFromDefinition(AlarmDefinition definition)
        {
            return new AlarmDefinitionWorkbookConfiguration
            {
                Guid = definition.Guid,
                EvaluateForLive = definition.EvaluateForLive,
                EvaluateForLoadSession = definition.EvaluateForLoadSession,
                EvaluateForManual = definition.EvaluateForManual,
            };
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is AlarmDefinitionWorkbookConfiguration configuration && this.Equals(configuration);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same 397 mixing over the four compared fields, so equal entries hash
                // equally.
                var hashCode = this.EvaluateForLive.GetHashCode();
                hashCode = (hashCode * 397) ^ this.EvaluateForManual.GetHashCode();
                hashCode = (hashCode * 397) ^ this.EvaluateForLoadSession.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Guid.GetHashCode();
                return hashCode;
            }
        }
    }
}
