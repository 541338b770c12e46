/*
 * Declares the conversion of a streaming open-data formula definition into the recorder's core
 * configuration formula definition.
 */
#region Imports

using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using FormulaDefinitionOpenData = MA.Streaming.OpenData.FormulaDefinition;

#endregion

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

internal interface IFormulaDefinitionFactory
{
    FormulaDefinition Create(FormulaDefinitionOpenData formulaDefinition);
}
