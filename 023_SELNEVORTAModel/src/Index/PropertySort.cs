/*
 * Represents a sort on one named property with a direction, built only through the Asc, Desc and
 * Parse factories because the constructor is private. Parse reads "property:order" text like the
 * ToString output, and value equality over Property and Order lets instances be compared and used
 * as keys.
 */
namespace SELNEVO.RTA.Model.Index
{
    using System;
    using Json;
    using Metamodel;
    using Newtonsoft.Json;

    /// <summary>
    /// Describes a view property sorting request.
    /// </summary>
    [JsonConverter(typeof(JsonPropertySortConverter))]
    public sealed class PropertySort
    {
        public static PropertySort Asc(string property)
        {
            return new PropertySort(property, PropertySortOrder.Asc);
        }
        
        public static PropertySort Desc(string property)
        {
            return new PropertySort(property, PropertySortOrder.Desc);
        }

        public static PropertySort Parse(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));

            // The last colon is used so that a property name may itself contain colons, e.g.
            // "a:b:desc" gives property "a:b" in descending order.
            int pos = text.LastIndexOf(':');
            if (pos >= 0)
            {
                // The match is case-sensitive, so "name:DESC" matches neither case and falls
                // through to an ascending sort on the whole text "name:DESC".
                switch (text.Substring(pos + 1))
                {
                    case "asc":
                        return Asc(text.Substring(0, pos));
                    case "desc":
                        return Desc(text.Substring(0, pos));
                }
            }
            
            // Text with no colon, or with an unrecognised suffix, is taken whole as the name of an
            // ascending property.
            return Asc(text);
        }
        
        private PropertySort(string property, PropertySortOrder order)
        {
            // A null property is rejected here, so every instance carries a non-null Property.
            Property = property ?? throw new ArgumentNullException(nameof(property));
            Order = order;
        }
        
        /// <summary>
        /// Gets the property name.
        /// </summary>
        public string Property { get; }
  
        /// <summary>
        /// Gets the order direction.
        /// </summary>
        public PropertySortOrder Order { get; }

        private bool Equals(PropertySort other)
        {
            return Property == other.Property && Order == other.Order;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj is PropertySort other && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Property != null ? Property.GetHashCode() : 0) * 397) ^ (int) Order;
            }
        }

        public static bool operator ==(PropertySort left, PropertySort right)
        {
            // The static object.Equals handles null operands before calling the override, so two
            // nulls are equal and one null is unequal.
            return Equals(left, right);
        }

        public static bool operator !=(PropertySort left, PropertySort right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return Property + ":" + Order.ToString().ToLowerInvariant();
        }
    }
}
