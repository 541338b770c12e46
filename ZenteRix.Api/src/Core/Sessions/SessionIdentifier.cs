using System;

namespace ZenteRix.Api.Core.Sessions
{
    /// <summary>
    /// The instance identity of a session controller.
    /// </summary>
    public readonly struct SessionIdentifier : IEquatable<SessionIdentifier>
    {
        /// <summary>
        /// This wraps Guid.Empty, so it equals default(SessionIdentifier).
        /// </summary>
        public static readonly SessionIdentifier Empty = new SessionIdentifier(Guid.Empty);

        public SessionIdentifier(Guid value)
        {
            Value = value;
        }

        public Guid Value { get; }

        /// <summary>
        /// Unlike the composite identifiers, any Guid converts implicitly here. There is no
        /// conversion back, so read Value to get the Guid.
        /// </summary>
        public static implicit operator SessionIdentifier(Guid value) => new SessionIdentifier(value);

        public static bool operator ==(SessionIdentifier left, SessionIdentifier right) => left.Equals(right);

        public static bool operator !=(SessionIdentifier left, SessionIdentifier right) => !left.Equals(right);

        public bool Equals(SessionIdentifier other) => Value.Equals(other.Value);

        public override bool Equals(object obj) => obj is SessionIdentifier other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();
    }
}
