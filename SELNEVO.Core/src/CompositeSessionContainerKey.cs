using System;

namespace SELNEVO.Core
{
    /// <summary>
    /// Identifies one composite session container, the group of composite sessions shown together.
    /// It wraps a Guid.
    /// </summary>
    public readonly struct CompositeSessionContainerKey : IEquatable<CompositeSessionContainerKey>
    {
        /// <summary>
        /// default(CompositeSessionContainerKey) wraps the empty Guid; unlike the other keys, this
        /// type names no Empty value.
        /// </summary>
        private readonly Guid value;

        public CompositeSessionContainerKey(Guid value)
        {
            this.value = value;
        }

        public static CompositeSessionContainerKey NewKey()
        {
            return new CompositeSessionContainerKey(Guid.NewGuid());
        }

        /// <summary>
        /// Both conversions are explicit, so a container key is never taken for a bare Guid or
        /// another key type without a cast.
        /// </summary>
        public static explicit operator Guid(CompositeSessionContainerKey key)
        {
            return key.value;
        }

        public static explicit operator CompositeSessionContainerKey(Guid value)
        {
            return new CompositeSessionContainerKey(value);
        }

        public static bool operator ==(CompositeSessionContainerKey left, CompositeSessionContainerKey right)
        {
            return left.value == right.value;
        }

        public static bool operator !=(CompositeSessionContainerKey left, CompositeSessionContainerKey right)
        {
            return left.value != right.value;
        }

        public bool Equals(CompositeSessionContainerKey other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is CompositeSessionContainerKey other && Equals(other);
        }

        /// <summary>
        /// Hash and equality both come from the Guid alone, so equal keys hash alike in
        /// dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            // Guid's default "D" form: 36 characters, 32 hex digits with four hyphens.
            return value.ToString();
        }
    }
}
