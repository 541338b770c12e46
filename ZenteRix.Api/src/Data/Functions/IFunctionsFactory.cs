namespace ZenteRix.Api.Data.Functions
{
    public interface IFunctionsFactory
    {
        /// <summary>
        /// An output parameter definition; an empty application name puts it in the functions' application group.
        /// </summary>
        FunctionOutputParameterDefinition CreateFunctionOutputParameterDefinition(string name, string applicationName, string description,
            short bitShift, ByteOrderType? byteOrder, string conversionFunctionName, uint dataBitMask, uint? errorBitMask,
            string formatOverride, string format, string maximumValue, string minimumValue, double offsetValue, bool showInBrowser,
            string units, double? warningMaximumValue = null, double? warningMinimumValue = null);
    }
}
