/*
 * Converts an incoming open-data formula definition into the core FormulaDefinition. It maps the
 * formula type across enums and passes the formula text through unchanged. Unusable inputs come
 * back as null rather than as an exception.
 */
#region Imports

using System;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;

using OpenDataFormulaDefinition = MA.Streaming.OpenData.FormulaDefinition;
using OpenDataFormulaType = MA.Streaming.OpenData.FormulaType;

#endregion

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration
{
    internal class FormulaDefinitionFactory : IFormulaDefinitionFactory
    {
        #region IFormulaDefinitionFactory Members

        /// <inheritdoc />
        public FormulaDefinition Create(OpenDataFormulaDefinition formulaDefinition)
        {
            // A null definition, an exactly empty formula string or an Invalid type all return
            // null. Only string.Empty is compared, so whitespace-only text still produces a
            // definition.
            if (formulaDefinition == null || formulaDefinition.Formula == string.Empty || formulaDefinition.Type == OpenDataFormulaType.Invalid)
            {
                return null;
            }

            return new FormulaDefinition(ConvertFormulaType(formulaDefinition.Type), formulaDefinition.Formula);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Formula maps to Data and Condition maps to Condition. Any other value throws
        /// ArgumentOutOfRangeException, which Create avoids for Invalid by returning null first.
        /// </summary>
        private static DataRecorder.Core.Contracts.Configuration.FormulaType ConvertFormulaType(OpenDataFormulaType formulaType)
        {
            return formulaType switch
            {
                OpenDataFormulaType.Formula => DataRecorder.Core.Contracts.Configuration.FormulaType.Data,
                OpenDataFormulaType.Condition => DataRecorder.Core.Contracts.Configuration.FormulaType.Condition,
                _ => throw new ArgumentOutOfRangeException(nameof(formulaType), formulaType, null)
            };
        }

        #endregion
    }
}
