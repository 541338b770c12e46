/*
 * Holds one immutable parameter function: a language type and the function source text, both
 * returned unchanged.
 */
using System;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class ParameterFunctionImpl : ParameterFunction
    {
        private readonly FunctionLanguageType languageType;
        private readonly string functionCode;

        /// <summary>
        /// Only functionCode is checked for null; languageType is stored without validation.
        /// </summary>
        internal ParameterFunctionImpl(FunctionLanguageType languageType, string functionCode)
        {
            if (functionCode == null)
            {
                throw new ArgumentNullException(nameof(functionCode));
            }
            this.languageType = languageType;
            this.functionCode = functionCode;
        }

        public override FunctionLanguageType LanguageType => languageType;

        public override string FunctionCode => functionCode;
    }
}
