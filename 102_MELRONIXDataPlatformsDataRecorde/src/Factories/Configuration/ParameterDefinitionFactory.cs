/*
 * Converts an OpenData parameter definition into the core ParameterDefinition. Limits, frequencies
 * and the row and synchro flags are copied as they are, the data type is mapped, and the text
 * conversion is built through the injected factory.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;

internal class ParameterDefinitionFactory : IParameterDefinitionFactory
{
    private readonly ITextConversionDefinitionFactory textConversionDefinitionFactory;

    public ParameterDefinitionFactory(ITextConversionDefinitionFactory textConversionDefinitionFactory)
    {
        this.textConversionDefinitionFactory = textConversionDefinitionFactory;
    }

    public ParameterDefinition Create(MA.Streaming.OpenData.ParameterDefinition parameterDefinition)
    {
        // The conversion argument is null whenever the source has no usable conversion, because
        // the text conversion factory returns null in that case. The last constructor argument is
        // always passed as null here.
        return new ParameterDefinition(parameterDefinition.Identifier, parameterDefinition.Name, parameterDefinition.ApplicationName, parameterDefinition.Description, parameterDefinition.Groups, parameterDefinition.Units, parameterDefinition.DataType.ConvertDataType(), parameterDefinition.FormatString, parameterDefinition.MinValue, parameterDefinition.MaxValue, parameterDefinition.WarningMinValue, parameterDefinition.WarningMaxValue, parameterDefinition.Frequencies, parameterDefinition.IncludesRowData, parameterDefinition.IncludesSynchroData, textConversionDefinitionFactory.Create(parameterDefinition.Conversion), null);
    }
}
