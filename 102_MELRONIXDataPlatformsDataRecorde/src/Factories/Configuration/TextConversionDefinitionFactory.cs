/*
 * Converts an OpenData text conversion into the core form, or yields null when there is nothing
 * usable to convert.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;

internal class TextConversionDefinitionFactory : ITextConversionDefinitionFactory
{
    public TextConversionDefinition Create(MA.Streaming.OpenData.TextConversionDefinition textConversionDefinition)
    {
        // Requires a non-null source with at least one input value and at least one string value;
        // two inputs and zero strings, for example, return null. Default is copied as it is.
        if (textConversionDefinition != null && textConversionDefinition.InputValues.Count > 0 &&
            textConversionDefinition.StringValues.Count > 0)
            return new TextConversionDefinition(textConversionDefinition.ConversionIdentifier,
                textConversionDefinition.InputValues, textConversionDefinition.StringValues,
                textConversionDefinition.Default);
        return null;
    }
}
