namespace ZenteRix.Api.Data.Functions
{
    public sealed class FunctionsFactory : IFunctionsFactory
    {
        private readonly IFunctionConstants functionConstants;

        public FunctionsFactory(IFunctionConstants functionConstants)
        {
            this.functionConstants = functionConstants;
        }

        /// <summary>
        /// A null or blank application name becomes FunctionsApplication. A null bit shift, data
        /// bit mask or offset becomes 0, and a null showInBrowser becomes false. Byte order, error
        /// bit mask and the warning limits stay null.
        /// </summary>
        public FunctionOutputParameterDefinition CreateFunctionOutputParameterDefinition(string name, string applicationName,
            string description, short? bitShift, ByteOrderType? byteOrder, string conversionFunctionName, uint? dataBitMask,
            uint? errorBitMask, string formatOverride, string format, string maximumValue, string minimumValue, double? offsetValue,
            bool? showInBrowser, string units, double? warningMaximumValue = null, double? warningMinimumValue = null)
        {
            return new FunctionOutputParameterDefinition(name,
                string.IsNullOrWhiteSpace(applicationName) ? functionConstants.FunctionsApplication : applicationName, description,
                bitShift ?? 0, byteOrder, conversionFunctionName, dataBitMask ?? 0, errorBitMask, formatOverride, format, maximumValue,
                minimumValue, offsetValue ?? 0, showInBrowser ?? false, units, warningMaximumValue, warningMinimumValue);
        }

        public IFunctionBuildResults CreateFunctionBuildResults()
        {
            return new FunctionBuildResults();
        }

        public IFunctionBuildError CreateFunctionBuildError(string errorText)
        {
            return new FunctionBuildError(errorText);
        }

        public IConstantDefinition CreateConstantDefinition(string name, ConstantType type, string value, ConstantValueType valueType)
        {
            return new ConstantDefinition(name, type, value, valueType);
        }
    }
}
