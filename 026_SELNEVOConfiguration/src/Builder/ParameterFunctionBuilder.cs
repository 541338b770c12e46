using System;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Contains the information required to execute a function that can optionally
    /// be associated with a Parameter or VirtualParameter.
    /// </summary>
    public sealed class ParameterFunctionBuilder
    {
        // The type of language that this function is implemented in.
        private FunctionLanguageType languageType;

        // An implementation of a function that can be called by TLM to generate a parameter
        // or virtual parameter value from other parameters or virtual parameters.
        private string functionCode;

        /// <summary>
        /// Constructs a new <see cref="ParameterFunctionBuilder"/> instance with minimal defaults.
        /// </summary>
        /// <param name="functionCode">
        /// Code to be called by the TLM that will generate the parameter or virtual parameter value.
        /// </param>
        /// <param name="languageType">
        /// The language of the function code. Default is SFDL.
        /// </param>
        public ParameterFunctionBuilder(string functionCode, FunctionLanguageType languageType = FunctionLanguageType.Sfdl)
        {
            // An empty code string is accepted; only null throws. languageType is Sfdl unless
            // given.
            this.functionCode = functionCode ?? throw new ArgumentNullException(nameof(functionCode));
            this.languageType = languageType;
        }

        /// <summary>
        /// The type of language that this function is implemented in.
        /// </summary>
        public FunctionLanguageType LanguageType
        {
            get => languageType;
            set => languageType = value;
        }

        /// <summary>
        /// Code to be called by the layer above OCS that will generate the parameter or
        /// virtual parameter value.
        /// </summary>
        public string FunctionCode
        {
            get => functionCode;
            // Same rule as the constructor: null throws, empty is stored.
            set => functionCode = value ?? throw new ArgumentNullException(nameof(FunctionCode));
        }
    }
}
