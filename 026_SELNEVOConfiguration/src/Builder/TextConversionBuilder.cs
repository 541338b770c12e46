using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration of some attributes of a <see cref="TextConversion"/>.
    /// </summary>
    public sealed class TextConversionBuilder : ConversionBuilder
    {
        // Text table of values.
        private IDictionary<double, string> table;

        // Default value to use if no value found
        private string defaultValue;

        /// <summary>
        /// Constructs a new <see cref=" TextConversionBuilder "/> instance with a conversion
        /// name and empty table.
        /// </summary>
        /// <param name="name">
        /// The name that can be used to reference this conversion.
        /// </param>
        public TextConversionBuilder(string name) :
            this(name, "", DefaultFormat, new Dictionary<double, string>(), "")
        { }

        /// <summary>
        /// Constructs a new <see cref=" TextConversionBuilder "/> instance using the provided table.
        /// </summary>
        /// <param name="name">
        /// The name that can be used to reference this conversion.
        /// </param>
        /// <param name="unit">
        /// The unit that this conversion represents.
        /// </param>
        /// <param name="format">
        /// The format string used to format this conversion.
        /// </param>
        /// <param name="table">
        /// The text table of values used by this conversion.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to be returned if no value is found in the table.
        /// </param>
        public TextConversionBuilder(string name, string unit, string format, IDictionary<double, string> table, string defaultValue) : base(name, unit, format)
        {
            // Unlike the table conversion, the dictionary is stored by reference, so later changes
            // made by the caller through the same dictionary show up here.
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }
            // An empty string is accepted as the default; only null is rejected.
            if (defaultValue == null)
            {
                throw new ArgumentNullException(nameof(defaultValue));
            }
            this.table = table;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// The text lookup table containing raw value to text pairs.
        /// </summary>
        public IDictionary<double, string> Table
        {
            // Returns the live dictionary, not a copy; adding or removing entries through it
            // changes this builder's table directly.
            get => table;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Table));
                }
                // Replaces the reference without copying the entries.
                table = value;
            }
        }

        /// <summary>
        /// The default value to be returned if a raw value is not present in the table.
        /// </summary>
        public string DefaultValue
        {
            get => defaultValue;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(DefaultValue));
                }
                defaultValue = value;
            }
        }
    }
}
