using System;

namespace ZenteRix.Api.Core.Sessions
{
    /// <summary>
    /// Identifies one loaded composite session (an instance in a set), as opposed to its stored key.
    /// </summary>
    public readonly struct CompositeSessionIdentifier : IEquatable<CompositeSessionIdentifier>
    {
        /// <summary>
        /// This wraps Guid.Empty, so it equals default(CompositeSessionIdentifier).
        /// </summary>
        public static readonly CompositeSessionIdentifier Empty = new CompositeSessionIdentifier(Guid.Empty);

        public CompositeSessionIdentifier(Guid value)
        {
            Value = value;
        }

        public Guid Value { get; }

        /// <summary>
        /// The conversion from Guid is explicit, keeping it apart from other Guid-based
        /// identifiers. Converting back to Guid is implicit.
        /// </summary>
        public static explicit operator CompositeSessionIdentifier(Guid value) => new CompositeSessionIdentifier(value);

        public static implicit operator Guid(CompositeSessionIdentifier identifier) => identifier.Value;

        public static bool operator ==(CompositeSessionIdentifier left, CompositeSessionIdentifier right) => left.Equals(right);

        public static bool operator !=(CompositeSessionIdentifier left, CompositeSessionIdentifier right) => !left.Equals(right);

        /// <summary>
        /// Equality and hashing use the Guid alone.
        /// </summary>
        public bool Equals(CompositeSessionIdentifier other) => Value.Equals(other.Value);

        public override bool Equals(object obj) => obj is CompositeSessionIdentifier other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();
    }
}
