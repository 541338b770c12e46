/*
 * Turns any conversion description into a TextConversionDefinition. Only TextConversionInfo
 * supplies its value table, string table and default.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;
using System;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Factories
{
    internal class TextConversionFactory : ITextConversionFactory
    {
        public TextConversionDefinition Create(IBaseConversionInfo conversionInfo)
        {
            // Any other conversion type keeps just its Name, with empty values, empty strings and
            // an empty default; a null conversionInfo throws here.
            if (conversionInfo is not TextConversionInfo textConversionInfo)
            {
                return new TextConversionDefinition(
                    conversionInfo.Name,
                    Array.Empty<double>(),
                    Array.Empty<string>(),
                    string.Empty);
            }

            return new TextConversionDefinition(
                textConversionInfo.Name,
                textConversionInfo.Values,
                textConversionInfo.StringValues,
                textConversionInfo.DefaultValue);
        }
    }
}
