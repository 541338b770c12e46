/*
 * Immutable value key that pairs a parameter controller with the session, composite session and
 * container identifiers it belongs to. Two instances are equal when all four members are equal,
 * and the hash code combines the same four members, so instances behave consistently as dictionary
 * keys or set members.
 */
using System;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmParameter : IEquatable<AlarmParameter>
    {
        public AlarmParameter(IParameterController parameterController, SessionIdentifier sessionIdentifier, CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            this.ParameterController = parameterController;
            this.SessionIdentifier = sessionIdentifier;
            this.CompositeSessionIdentifier = compositeSessionIdentifier;
            this.CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        public IParameterController ParameterController { get; }

        public SessionIdentifier SessionIdentifier { get; }

        public bool Equals(AlarmParameter other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // ParameterController goes through static object.Equals, which tolerates null on
            // either side; the three identifiers are compared by calling their own Equals
            // directly.
            return this.CompositeSessionIdentifier.Equals(other.CompositeSessionIdentifier) &&
                   this.CompositeSessionContainerIdentifier.Equals(other.CompositeSessionContainerIdentifier) &&
                   Equals(this.ParameterController, other.ParameterController) &&
                   this.SessionIdentifier.Equals(other.SessionIdentifier);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact runtime type match before the typed comparison runs.
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((AlarmParameter)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the arithmetic wrap on overflow instead of throwing. Each step
            // multiplies the running value by 397 and xors in the next member's hash, and a null
            // controller contributes 0.
            unchecked
            {
                var hashCode = this.CompositeSessionIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ this.CompositeSessionContainerIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ (this.ParameterController != null ? this.ParameterController.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.SessionIdentifier.GetHashCode();
                return hashCode;
            }
        }
    }
}
