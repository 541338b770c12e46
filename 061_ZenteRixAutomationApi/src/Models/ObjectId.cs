using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;
using ZenteRix.Automation.Api.TypeConverters;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// The <see cref="ObjectId" /> class contains a unique value used to identify remoting entities.
    /// </summary>
    [Guid("1423ADD5-C816-4844-834F-6676BF289550")]
    [ProgId("ATLAS10.Models.ObjectId")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IObjectId))]
    [ComVisible(true)]
    [TypeConverter(typeof(ObjectIdConverter))]
    [DataContract]
    public sealed class ObjectId : ModelBase, IEquatable<ObjectId>, IObjectId
    {
        /// <summary>
        /// The empty value.
        /// </summary>
        public static readonly ObjectId Empty = new ObjectId();

        /// <summary>
        /// Initialise a new instance of the <see cref="ObjectId"/> class.
        /// </summary>
        public ObjectId()
        {
        }

        /// <summary>
        /// Initialise a new instance of the <see cref="ObjectId"/> class using the specified <paramref name="id"/>.
        /// </summary>
        /// <param name="id">
        /// The object identifier.
        /// </param>
        public ObjectId(Guid id)
        {
            // The parameterless constructor leaves Id as Guid.Empty, so a default instance equals
            // Empty by value.
            Id = id;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; } = Guid.Empty;

        /// <summary>
        /// Gets a value indicating whether this instance represents the empty value.
        /// </summary>
        public bool IsEmpty => this == Empty;

        /// <inheritdoc />
        public bool Equals(ObjectId? other)
        {
            // Uses the overloaded == with null, which returns false for a non-null left and avoids
            // recursion through Equals.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality is by Guid only, so two separate instances with the same Guid are equal and
            // share a hash code.
            return Id == other.Id;
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check; the class is sealed, so this only rejects objects of other
            // types.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ObjectId)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the Guid so equal ObjectIds land in the same bucket; Id has a setter, so
            // changing it while the instance is a dictionary key loses it.
            return Id.GetHashCode();
        }

        public static ObjectId New()
        {
            // Each call creates a fresh random Guid, so the result is never equal to Empty in
            // practice.
            return new ObjectId(Guid.NewGuid());
        }

        /// <summary>
        /// Compares <paramref name="left"/> and <paramref name="right"/> using the <see cref="Equals(ObjectId)"/> method.
        /// </summary>
        /// <param name="left">
        /// The left value.
        /// </param>
        /// <param name="right">
        /// The right value.
        /// </param>
        /// <returns>
        /// true if both items are equal; false otherwise.
        /// </returns>
        public static bool operator ==(ObjectId? left, ObjectId? right)
        {
            // Covers both null and the same instance before Equals is called, so null == null is
            // true.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static explicit operator Guid(ObjectId objectId)
        {
            return objectId.Id;
        }

        /// <summary>
        /// Implicit, so any Guid can be passed where an ObjectId is expected; each conversion
        /// creates a new instance.
        /// </summary>
        public static implicit operator ObjectId(Guid id)
        {
            return new ObjectId(id);
        }

        /// <summary>
        /// Mirrors == so that != is always its exact negation, including for null operands.
        /// </summary>
        public static bool operator !=(ObjectId? left, ObjectId? right)
        {
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            if (left is null)
            {
                return true;
            }

            return !left.Equals(right);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
