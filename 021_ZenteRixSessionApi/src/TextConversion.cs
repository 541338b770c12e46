/*
 * Maps raw double values to display strings, with a default string for values missing from the
 * table, on top of the identifier, units and format kept by Conversion. The constructor copies the
 * supplied pairs into its own dictionary after checking that nothing is null. Equality and hashing
 * treat that dictionary as an unordered set of pairs, together with the default string and the
 * base fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// The text conversion provides a lookup table that converts raw values into human-readable text values.
    /// </summary>
    public sealed class TextConversion: Conversion
    {

        private readonly IReadOnlyDictionary<double, string> lookupTable;
        private readonly string defaultValue;

        public TextConversion(string identifier, string units, string format, IEnumerable<KeyValuePair<double, string>> lookupTable, string defaultValue = "") : base(identifier, units, format)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier", "Text conversion identifier can not be null or empty.");
            }
            if (units == null)
            {
                throw new ArgumentNullException(identifier, "Text conversion unit can not be null.");
            }
            if (format == null)
            {
                throw new ArgumentNullException(identifier, "Text conversion format can not be null.");
            }
            if (lookupTable == null)
            {
                throw new ArgumentNullException(identifier, "Text conversion lookupTable cannot be null, but can be empty.");
            }
            if (defaultValue == null)
            {
                throw new ArgumentNullException(identifier, "Text conversion defaultValue cannot be null, but can be empty.");
            }

            // ToDictionary throws ArgumentException if two pairs share a raw value, so each raw
            // value maps to exactly one text; the copy also detaches the table from the caller's
            // sequence.
            this.lookupTable = lookupTable.ToDictionary(pair => pair.Key, pair => pair.Value);
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Lookup table for the text values.  Maps raw value -> display value
        /// </summary>
        public IReadOnlyDictionary<double, string> LookupTable
        {
            get { return lookupTable; }
        }

        /// <summary>
        /// Default value to use if the raw value is not found in the text conversion's lookup table (empty is the default)
        /// </summary>
        public string DefaultValue
        {
            get { return defaultValue; }
        }

        private bool Equals(TextConversion other)
        {
            // Counts must match and every pair must be found in the other table, so entry order is
            // irrelevant: {1='On', 0='Off'} equals {0='Off', 1='On'}.
            return base.Equals(other) && lookupTable.Count == other.lookupTable.Count &&
                   lookupTable.All(kvp => other.lookupTable.Contains(kvp)) &&
                   string.Equals(defaultValue, other.defaultValue);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is TextConversion && Equals((TextConversion) obj);
        }

        public override int GetHashCode()
        {
            // XOR of per-pair hashes does not depend on enumeration order, which keeps the hash
            // consistent with the order-free equality check.
            return lookupTable.Aggregate(base.GetHashCode() ^ defaultValue.GetHashCode(),
                (aggr, pair) => aggr ^ (pair.Key.GetHashCode() ^ pair.Value.GetHashCode()));
        }

        public static bool operator ==(TextConversion left, TextConversion right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TextConversion left, TextConversion right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Each pair prints as key='value', joined by commas inside braces, in the dictionary's
            // enumeration order.
            string pairs = "{" + string.Join(", ", lookupTable.Select(kvp=> string.Format("{0}='{1}'", kvp.Key, kvp.Value))) + "}";

            return string.Format("{0}, DefaultValue: {1}, LookupTable: {2}", base.ToString(), defaultValue, pairs);
        }
    }
}
