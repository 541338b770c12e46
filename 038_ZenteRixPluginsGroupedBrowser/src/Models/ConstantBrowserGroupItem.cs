/*
 * Wraps a constant, from its definition or from a live constant, as a browser item whose
 * identifier and name are the constant's name and whose description is empty. Equality and hashing
 * extend the base item with the constant's type, value text and value type.
 */
using System.Globalization;

using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Constants;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    internal sealed class ConstantBrowserGroupItem : BrowserGroupItem, IConstantBrowserGroupItem
    {
        public ConstantBrowserGroupItem([NotNull] IConstantDefinition constantDefinition)
        {
            Description = string.Empty;
            Identifier = constantDefinition.Name;
            Name = constantDefinition.Name;

            ConstantValue = constantDefinition.Value;
            ConstantValueType = constantDefinition.ValueType;
            ConstantType = constantDefinition.Type;
        }

        public ConstantBrowserGroupItem([NotNull] IConstant constant)
        {
            Description = string.Empty;
            Identifier = constant.Name;
            Name = constant.Name;

            ConstantValue = constant.Value.ToString();

            double result = 0;
            // A non-string value whose text parses as a double under invariant culture counts as
            // Value; anything else is Scenario. Example: an int 5 gives "5", which parses, so
            // Value; the string "5" is Scenario because its type is string.
            ConstantValueType = constant.Value.GetType() != typeof(string) &&
                                double.TryParse(ConstantValue, NumberStyles.Any, CultureInfo.InvariantCulture, out result)
                                    ? ConstantValueType.Value
                                    : ConstantValueType.Scenario;

            // Constants built through this constructor are marked Static, whereas the definition
            // constructor copies the type.
            ConstantType = ConstantType.Static;
        }

        #region IConstantBrowserGroupItem Members

        public ConstantType ConstantType { get; set; }

        public string ConstantValue { get; set; }

        public ConstantValueType ConstantValueType { get; set; }

        #endregion

        #region Overrides of BrowserGroupItem

        /// <summary>
        /// The three constant fields join the comparison only when other is also a constant item;
        /// against any other item only the base strings count.
        /// </summary>
        public override bool Equals(IBrowserGroupItem other)
        {
            ConstantBrowserGroupItem constantBrowserGroupItem = other as ConstantBrowserGroupItem;

            if (constantBrowserGroupItem != null)
            {
                return base.Equals(other) && ConstantType == constantBrowserGroupItem.ConstantType &&
                       string.Equals(ConstantValue, constantBrowserGroupItem.ConstantValue) &&
                       ConstantValueType == constantBrowserGroupItem.ConstantValueType;
            }

            return base.Equals(other);
        }

        /// <summary>
        /// Hashes every field the equality compares; the setters are public, so changing a field
        /// while the item sits in a hash-based collection changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Identifier != null ? Identifier.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ConstantType.GetHashCode();
                hashCode = (hashCode * 397) ^ (ConstantValue != null ? ConstantValue.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ConstantValueType.GetHashCode();

                return hashCode;
            }
        }

        #endregion
    }
}
