/*
 * Presents a parameter's protobuf FunctionDef as a ParameterFunction, reading the language type
 * and code from the message on access.
 */
using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigParameterFunction : ParameterFunction
    {
        private readonly Format.Protobuf.Parameter.Types.FunctionDef apbFunction;

        /// <summary>
        /// A null definition gives null and no wrapper, so callers can pass an unset message field
        /// straight through. The constructor is private, which makes this the only way to create an
        /// instance.
        /// </summary>
        public static FastConfigParameterFunction Create(Format.Protobuf.Parameter.Types.FunctionDef apbFunction)
        {
            if (apbFunction == null)
            {
                return null;
            }
            return new FastConfigParameterFunction(apbFunction);
        }

        private FastConfigParameterFunction(Format.Protobuf.Parameter.Types.FunctionDef apbFunction)
        {
            this.apbFunction = apbFunction;
        }

        public override FunctionLanguageType LanguageType
        {
            // Numeric enum cast: an undefined language number passes through unchanged.
            get => (FunctionLanguageType)this.apbFunction.FunctionLanguageType;
        }

        public override string FunctionCode
        {
            get => this.apbFunction.FunctionCode;
        }
    }
}
