using System;

namespace ZenteRix.Api.Core.Sessions
{
    /// <summary>
    /// Identifies one set (composite session container) of the loaded sessions.
    /// </summary>
    public readonly struct CompositeSessionContainerIdentifier : IEquatable<CompositeSessionContainerIdentifier>
    {
        /// <summary>
        /// This wraps Guid.Empty, so it equals default(CompositeSessionContainerIdentifier).
        /// </summary>
        public static readonly CompositeSessionContainerIdentifier Empty = new CompositeSessionContainerIdentifier(Guid.Empty);

        public CompositeSessionContainerIdentifier(Guid value)
        {
            Value = value;
        }

        public Guid Value { get; }

        /// <summary>
        /// The conversion from Guid is explicit so a raw Guid is not silently taken as a container
        /// id. The conversion back is implicit because nothing is lost.
        /// </summary>
        public static explicit operator CompositeSessionContainerIdentifier(Guid value) => new CompositeSessionContainerIdentifier(value);

        public static implicit operator Guid(CompositeSessionContainerIdentifier identifier) => identifier.Value;

        public static bool operator ==(CompositeSessionContainerIdentifier left, CompositeSessionContainerIdentifier right) => left.Equals(right);

        public static bool operator !=(CompositeSessionContainerIdentifier left, CompositeSessionContainerIdentifier right) => !left.Equals(right);

        /// <summary>
        /// Equality and hashing use the Guid alone.
        /// </summary>
        public bool Equals(CompositeSessionContainerIdentifier other) => Value.Equals(other.Value);

        public override bool Equals(object obj) => obj is CompositeSessionContainerIdentifier other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();
    }
}
