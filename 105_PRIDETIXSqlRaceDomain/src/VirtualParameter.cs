using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A parameter whose values are worked out from other parameters by a function written in
    /// LanguageType (FunctionCode); it has no channels of its own.
    /// </summary>
    public class VirtualParameter : ParameterBase
    {
        /// <summary>
        /// Delegates with a new empty group list, so groups are never null.
        /// </summary>
        public VirtualParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string functionCode, LanguageType languageType, string applicationName)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, functionCode, languageType, applicationName, new List<string>())
        {
        }

        public VirtualParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string functionCode, LanguageType languageType, string applicationName, List<string> groupIdentifiers)
            : base(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, applicationName, groupIdentifiers ?? new List<string>())
        {
            // This check runs only after the base constructor has already received the identifier.
            // An empty identifier also throws ArgumentNullException.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
            }

            // A null function code is stored as an empty string, so FunctionCode is never null.
            FunctionCode = functionCode ?? string.Empty;
            LanguageType = languageType;
        }

        /// <summary>
        /// Only this overload and the internal one that calls it set Rda. The other constructors
        /// leave it as the base has it.
        /// </summary>
        public VirtualParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string functionCode, LanguageType languageType, string applicationName, bool rda, List<string> groupIdentifiers)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, functionCode, languageType, applicationName, groupIdentifiers)
        {
            // Rda is assigned after every other field, once the chained constructors have
            // finished.
            Rda = rda;
        }

        /// <summary>
        /// The stored language value read through 105's own enumeration: the stored number is kept
        /// (see PRIDETIX.SqlRace.Enumerators.LanguageType).
        /// </summary>
        internal VirtualParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string functionCode, Enumerators.LanguageType languageType, string applicationName)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, functionCode, (LanguageType)(int)languageType, applicationName)
        {
        }

        /// <summary>
        /// Casting through int keeps the stored number, so a value with no named member in the
        /// target enumeration passes through unchanged. Rda and groups then go through the public
        /// overload above.
        /// </summary>
        internal VirtualParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, string conversionFunctionName, uint dataBitMask, uint errorBitMask, string functionCode, Enumerators.LanguageType languageType, string applicationName, bool rda, List<string> groupIdentifiers)
            : this(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, functionCode, (LanguageType)(int)languageType, applicationName, rda, groupIdentifiers)
        {
        }

        /// <summary>
        /// The function that works the values out.
        /// </summary>
        public string FunctionCode { get; }

        public LanguageType LanguageType { get; }

        /// <summary>
        /// Declared for the abstract base event; raised when the function's inputs change.
        /// </summary>
        public override event EventHandler UnderlyingDataSourceChanged;

        public override ParameterType ParameterType => ParameterType.VirtualParameter;

        public override string ToString()
        {
            return $"VirtualParameter: {base.ToString()}, LanguageType {LanguageType}";
        }
    }
}
