using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     A Group is a logical grouping of channels.
    /// </summary>
    public sealed class Group
    {
        /// <summary>
        ///     Create a Group with a single identifier.
        /// </summary>
        /// <param name="identifier">Group identifier</param>
        public Group(string identifier) : this(identifier, identifier)
        {
        }

        /// <summary>
        ///     Create a Group with an identifier and description.
        /// </summary>
        /// <param name="identifier">Group identifier</param>
        /// <param name="description">Group description</param>
        public Group(string identifier, string description)
        {
            // Both identifier and description must be non-empty; the single-argument constructor
            // reuses the identifier as the description, so it passes this check whenever the
            // identifier does.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier), "identifier cannot be null or empty");
            }
            if (string.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException(nameof(description), "description cannot be null or empty");
            }
            Identifier = identifier;
            Description = description;
        }

        /// <summary>
        ///     Group identifier
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        ///     Group description
        /// </summary>
        public string Description { get; private set; }

        private bool Equals(Group other)
        {
            // Two groups are equal only when both identifier and description match, so two groups
            // with the same identifier but different descriptions are distinct keys.
            return string.Equals(Description, other.Description) && string.Equals(Identifier, other.Identifier);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Group && Equals((Group) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before XOR keeps swapped identifier and description values
                // from hashing the same; unchecked lets the product wrap instead of throwing.
                return (Description.GetHashCode()*397) ^ Identifier.GetHashCode();
            }
        }

        public static bool operator ==(Group left, Group right)
        {
            // Calls the static object.Equals, which handles null on either side before reaching
            // the override, so comparing to null never throws.
            return Equals(left, right);
        }

        public static bool operator !=(Group left, Group right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("Identifier: {0}, Description: {1}", Identifier, Description);
        }
    }
}
