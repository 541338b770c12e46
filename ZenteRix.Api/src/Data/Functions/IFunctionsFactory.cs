namespace ZenteRix.Api.Data.Functions
{
    public interface IFunctionsFactory
    {
        /// <summary>
        /// An output parameter definition; an empty application name puts it in the functions' application group.
        /// A number or switch not given (null) is taken as zero or false.
        /// </summary>
        FunctionOutputParameterDefinition CreateFunctionOutputParameterDefinition(string name, string applicationName, string description,
            short? bitShift, ByteOrderType? byteOrder, string conversionFunctionName, uint? dataBitMask, uint? errorBitMask,
            string formatOverride, string format, string maximumValue, string minimumValue, double? offsetValue, bool? showInBrowser,
            string units, double? warningMaximumValue = null, double? warningMinimumValue = null);

        IFunctionBuildResults CreateFunctionBuildResults();

        IFunctionBuildError CreateFunctionBuildError(string errorText);

        IConstantDefinition CreateConstantDefinition(string name, ConstantType type, string value, ConstantValueType valueType);
    }
}
