using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// A convenient builder to create a text parameter in ATLAS session
    /// </summary>
    public sealed class TextParameterBuilder : ParameterBuilder<TextParameterBuilder>
    {
        private IDictionary<double, string> lookupTable = new Dictionary<double, string>();
        private string defaultValue = "";

        public TextParameterBuilder(ISessionBuilder sessionBuilder, string group, string name)
            : base(sessionBuilder, group, name)
        {
        }

        /// <summary>
        /// Add a lookup for converting an input (eg., from a channel) to a corresponding text output<br></br>
        /// Calling AddLookup multiple times will accumulate all lookups. However, each input
        /// can only have one corresponding output. 
        /// </summary>
        /// <param name="input">An input value</param>
        /// <param name="value">A text output corresponding to the input value of this lookup</param>
        /// <returns>This text parameter builder (for method chaining)</returns>
        /// <exception cref="System.ArgumentNullException">if the passed in text is null</exception>
        /// <exception cref="System.ArgumentException">if an input value has already been added</exception>
        public TextParameterBuilder AddLookup(double input, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Each input maps to exactly one text, and a repeated input is rejected rather than
            // overwritten.
            if (lookupTable.ContainsKey(input))
            {
                throw new ArgumentException("");
            }

            lookupTable.Add(input, value);
            return this;
        }

        /// <summary>
        /// Set the whole lookup table for this text parameter<br></br>
        /// Each input value to the lookup table can only be added once. This method
        /// accepts the whole set of inputs and outputs in a dictionary for convenience.
        /// It will overwrite any inputs added before with similar input values. 
        /// </summary>
        /// <param name="lookupTable">A lookup table</param>
        /// <returns>This text parameter builder (for method chaining)</returns>
        public TextParameterBuilder LookupTable(IDictionary<double, string> lookupTable)
        {
            if (lookupTable == null)
            {
                throw new ArgumentNullException("lookupTable");
            }
            // Copies the caller's dictionary into a new one, so later changes to the caller's
            // dictionary do not reach this builder. Replaces all earlier AddLookup entries rather
            // than merging with them.
            this.lookupTable = lookupTable.ToDictionary(pair => pair.Key, pair => pair.Value);
            return this;
        }

        /// <summary>
        /// Set a default value for this text parameter if the input is not in the lookup table
        /// </summary>
        /// <param name="defaultVal">A text value being output if the lookup result is not found</param>
        /// <returns>This text parameter builder (for method chaining)</returns>
        /// <exception cref="ArgumentNullException">if the passed in text is null</exception>
        public TextParameterBuilder DefaultValue(string defaultVal)
        {
            if (defaultVal == null)
            {
                throw new ArgumentNullException("defaultVal", "Default value can not be null.");
            }
            defaultValue = defaultVal;
            return this;
        }

        protected override string GetFormat()
        {
            // An explicitly set format wins over the width derived from the lookup texts.
            if (format != null)
            {
                return format;
            }

            // C = max length + 1
            int c = Enumerable.Concat(lookupTable.Values.Select(value => value.Length), new[] { defaultValue.Length }).Max();
            return "%" + (c + 1) + "s";
        }

        protected override Range GetPhysicalRange()
        {
            // An explicitly set physical range wins over the range derived from the lookup inputs.
            if (physicalRange != null)
            {
                return physicalRange;
            }
            // With no lookups there are no keys for Min and Max, which would throw on an empty
            // sequence, so the range collapses to 0..0.
            if (lookupTable.Count == 0)
            {
                return new Range(0, 0);
            }
            // Lookup inputs define the physical range. Example: inputs 1, 2 and 6 give a range of
            // 1..6.
            double min = lookupTable.Keys.Min();
            double max = lookupTable.Keys.Max();
            return new Range(min, max);
        }

        private Conversion CreateConversion(string parameterIdentifier)
        {
            // The conversion identifier is derived from the parameter identifier, so it is unique
            // whenever parameter identifiers are.
            return new TextConversion("CONV_TEXT_" + parameterIdentifier, units, GetFormat(), lookupTable, defaultValue);
        }

        protected internal override Parameter BuildParameter(ICollection<Channel> channels)
        {
            // The identifier is fetched once and shared by the conversion and the parameter, so
            // both carry the same name.
            string parameterIdentifier = GetIdentifier();
            Conversion conversion = CreateConversion(parameterIdentifier);

            return new Parameter(group, // group
                                 parameterIdentifier, // parameter identifier
                                 name, // parameter name
                                 description, // description
                                 subGroups,
                                 byteOrder,
                                 GetPhysicalRange(), // physical range
                                 GetWarningRange(), // warning range
                                 operations, // operations
                                 conversion, // conversion
                                 channels); // channels
        }
    }
}
