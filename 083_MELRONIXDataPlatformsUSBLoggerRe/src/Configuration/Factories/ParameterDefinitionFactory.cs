/*
 * Builds a ParameterDefinition from a ParameterCalcInfo. Identity, limits, frequencies, groups and
 * row or synchro flags are passed through unchanged. Only the data type is translated, and the
 * conversion is built by the shared text conversion factory. No formula is ever attached.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;
using System;
using SpecDataType = MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.DataType;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Factories
{
    internal class ParameterDefinitionFactory : IParameterDefinitionFactory
    {
        private readonly ITextConversionFactory textConversionFactory;

        public ParameterDefinitionFactory(ITextConversionFactory textConversionFactory)
        {
            this.textConversionFactory = textConversionFactory;
        }

        /// <summary>
        /// Arguments are positional, so their order must match the ParameterDefinition constructor;
        /// swapping MinValue and WarningMinValue would still compile.
        /// </summary>
        public ParameterDefinition Create(ParameterCalcInfo parameterCalcInfo)
        {
            return new ParameterDefinition(parameterCalcInfo.Identifier, parameterCalcInfo.Name, parameterCalcInfo.AppName,
                parameterCalcInfo.Description, parameterCalcInfo.Groups, parameterCalcInfo.Units, GetDataType(parameterCalcInfo.DataType), parameterCalcInfo.FormatString,
                parameterCalcInfo.MinValue, parameterCalcInfo.MaxValue, parameterCalcInfo.WarningMinValue, parameterCalcInfo.WarningMaxValue, parameterCalcInfo.Frequencies,
                parameterCalcInfo.IncludesRowData, parameterCalcInfo.IncludesSynchroData,
                textConversionFactory.Create(parameterCalcInfo.Conversion),
            formulaDefinition: null);
        }

        /// <summary>
        /// Translates the specification type to the recorder type; both CHAR and STRING become
        /// String, so a CHAR parameter is recorded as text. Any type not listed, for example one
        /// added to the specification later, throws ArgumentOutOfRangeException. Through the
        /// configuration handler, that exception aborts the whole configuration.
        /// </summary>
        private static DataRecorder.Core.Contracts.Configuration.DataType GetDataType(SpecDataType dataType)
        {
            return dataType switch
            {
                SpecDataType.STRING => DataRecorder.Core.Contracts.Configuration.DataType.String,
                SpecDataType.CHAR => DataRecorder.Core.Contracts.Configuration.DataType.String,
                SpecDataType.DATE_TIME => DataRecorder.Core.Contracts.Configuration.DataType.DateTime,
                SpecDataType.UINT32 => DataRecorder.Core.Contracts.Configuration.DataType.UInt32,
                SpecDataType.INT32 => DataRecorder.Core.Contracts.Configuration.DataType.Int32,
                SpecDataType.UINT16 => DataRecorder.Core.Contracts.Configuration.DataType.UInt16,
                SpecDataType.INT16 => DataRecorder.Core.Contracts.Configuration.DataType.Int16,
                SpecDataType.FLOAT => DataRecorder.Core.Contracts.Configuration.DataType.Float,
                SpecDataType.DOUBLE => DataRecorder.Core.Contracts.Configuration.DataType.Double,
                _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
            };
        }
    }
}
