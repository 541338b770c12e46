using System;

namespace SELNEVO.Core
{
    /// <summary>
    /// Identifies one composite session (a session as loaded into a composite session container).
    /// It wraps a Guid; <see cref="Empty"/> (the empty Guid) stands for "no composite session".
    /// </summary>
    public readonly struct CompositeSessionKey : IEquatable<CompositeSessionKey>
    {
        /// <summary>
        /// Equal to default(CompositeSessionKey), since both wrap Guid.Empty.
        /// </summary>
        public static readonly CompositeSessionKey Empty = new CompositeSessionKey(Guid.Empty);

        private readonly Guid value;

        public CompositeSessionKey(Guid value)
        {
            this.value = value;
        }

        public static CompositeSessionKey NewKey()
        {
            return new CompositeSessionKey(Guid.NewGuid());
        }

        /// <summary>
        /// Explicit in both directions, so a CompositeSessionKey cannot silently stand in for a
        /// SessionKey or a bare Guid.
        /// </summary>
        public static explicit operator Guid(CompositeSessionKey key)
        {
            return key.value;
        }

        public static explicit operator CompositeSessionKey(Guid value)
        {
            return new CompositeSessionKey(value);
        }

        public static bool operator ==(CompositeSessionKey left, CompositeSessionKey right)
        {
            return left.value == right.value;
        }

        public static bool operator !=(CompositeSessionKey left, CompositeSessionKey right)
        {
            return left.value != right.value;
        }

        public bool Equals(CompositeSessionKey other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is CompositeSessionKey other && Equals(other);
        }

        /// <summary>
        /// Hash and equality both come from the Guid alone, so equal keys hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            // Guid's default "D" form with hyphens, 36 characters.
            return value.ToString();
        }
    }
}
