namespace ZenteRix.Api.Data.Functions
{
    public sealed class FunctionsFactory : IFunctionsFactory
    {
        private readonly IFunctionConstants functionConstants;

        public FunctionsFactory(IFunctionConstants functionConstants)
        {
            this.functionConstants = functionConstants;
        }

        public FunctionOutputParameterDefinition CreateFunctionOutputParameterDefinition(string name, string applicationName,
            string description, short bitShift, ByteOrderType? byteOrder, string conversionFunctionName, uint dataBitMask,
            uint? errorBitMask, string formatOverride, string format, string maximumValue, string minimumValue, double offsetValue,
            bool showInBrowser, string units, double? warningMaximumValue = null, double? warningMinimumValue = null)
        {
            return new FunctionOutputParameterDefinition(name,
                string.IsNullOrWhiteSpace(applicationName) ? functionConstants.FunctionsApplication : applicationName, description,
                bitShift, byteOrder, conversionFunctionName, dataBitMask, errorBitMask, formatOverride, format, maximumValue,
                minimumValue, offsetValue, showInBrowser, units, warningMaximumValue, warningMinimumValue);
        }
    }
}
