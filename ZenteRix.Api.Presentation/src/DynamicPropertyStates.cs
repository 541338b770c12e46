using System;
using System.Collections;
using System.ComponentModel;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// The states a properties object's property has in the property grid when the object decides nothing of its own
    /// (the defaults of the display and parameter properties view models).
    /// </summary>
    public static class DynamicPropertyStates
    {
        /// <summary>
        /// Whether the property's value can be made the default of every display of the kind: each property that can be
        /// written.
        /// </summary>
        public static bool CanMakeGlobal(object owner, string propertyName)
        {
            return owner.GetType().GetProperty(propertyName)?.CanWrite == true;
        }

        /// <summary>
        /// Whether the property offers a list of values to pick from: the properties of an enumeration or yes/no type.
        /// </summary>
        public static bool HasStandardValues(object owner, string propertyName)
        {
            var propertyType = owner.GetType().GetProperty(propertyName)?.PropertyType;
            return propertyType != null && (propertyType.IsEnum || propertyType == typeof(bool));
        }

        /// <summary>
        /// The values the property offers: an enumeration's values, or false and true; null for other types.
        /// </summary>
        public static IEnumerable StandardValues(object owner, string propertyName)
        {
            var propertyType = owner.GetType().GetProperty(propertyName)?.PropertyType;
            if (propertyType == null)
            {
                return null;
            }

            if (propertyType.IsEnum)
            {
                return Enum.GetValues(propertyType);
            }

            return propertyType == typeof(bool) ? new[] { false, true } : null;
        }

        /// <summary>
        /// Whether the property shows in the grid: each browsable property.
        /// </summary>
        public static bool Visible(object owner, string propertyName)
        {
            return TypeDescriptor.GetProperties(owner)[propertyName]?.IsBrowsable == true;
        }
    }
}
