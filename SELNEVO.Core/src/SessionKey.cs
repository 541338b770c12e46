using System;

namespace SELNEVO.Core
{
    /// <summary>
    /// Identifies one session. It wraps a Guid; <see cref="Empty"/> (the empty Guid) stands for
    /// "no session".
    /// </summary>
    public readonly struct SessionKey : IEquatable<SessionKey>
    {
        /// <summary>
        /// Equal to default(SessionKey), since both wrap Guid.Empty.
        /// </summary>
        public static readonly SessionKey Empty = new SessionKey(Guid.Empty);

        private readonly Guid value;

        public SessionKey(Guid value)
        {
            this.value = value;
        }

        /// <summary>
        /// Takes the text form of a Guid, as written by <see cref="ToString"/>.
        /// </summary>
        public SessionKey(string value)
            : this(Guid.Parse(value))
        {
        }

        public static SessionKey NewKey()
        {
            return new SessionKey(Guid.NewGuid());
        }

        /// <summary>
        /// Guid.Parse throws FormatException for text that is not a Guid and ArgumentNullException
        /// for null.
        /// </summary>
        public static SessionKey Parse(string value)
        {
            return new SessionKey(value);
        }

        /// <summary>
        /// Unlike the composite keys, these conversions are implicit, so a SessionKey and a Guid
        /// pass for each other freely.
        /// </summary>
        public static implicit operator Guid(SessionKey key)
        {
            return key.value;
        }

        public static implicit operator SessionKey(Guid value)
        {
            return new SessionKey(value);
        }

        public static bool operator ==(SessionKey left, SessionKey right)
        {
            return left.value == right.value;
        }

        public static bool operator !=(SessionKey left, SessionKey right)
        {
            return left.value != right.value;
        }

        public bool Equals(SessionKey other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is SessionKey other && Equals(other);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            // The "D" form, which the string constructor and Parse read back.
            return value.ToString();
        }
    }
}
