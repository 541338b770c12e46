/*
 * Creates SQL Race parameters from two kinds of input. A full parameter definition supplies
 * limits, groups, units and format from configuration, while a bare configuration item gets fixed
 * defaults. Neither form attaches channels; callers set or merge them afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.Functions.Services.SECU;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    internal class ParameterFactory : IParameterFactory
    {
        // The shared pipeline hands in whether VPS sessions are recorded and the
        // expression serializer of formula parameters; nothing in the tree shows how they change
        // the parameters made here, so they are kept for that and parameters are made as before.
        private readonly bool recordVpsSessions;
        private readonly IExpressionJsonSerializer expressionJsonSerializer;

        /// <summary>
        /// Leaves the VPS flag false and the serializer null.
        /// </summary>
        public ParameterFactory()
        {
        }

        public ParameterFactory(bool recordVpsSessions, IExpressionJsonSerializer expressionJsonSerializer)
        {
            this.recordVpsSessions = recordVpsSessions;
            this.expressionJsonSerializer = expressionJsonSerializer;
        }

        public Parameter Create(string conversionName, ParameterDefinition parameterDefinition)
        {
            // Maximum comes before minimum and warning maximum before warning minimum, followed by
            // fixed values 0, uint.MaxValue and 0.
            return new Parameter(
                parameterDefinition.Identifier,
                parameterDefinition.Name,
                parameterDefinition.Description,
                parameterDefinition.MaxValue,
                parameterDefinition.MinValue,
                parameterDefinition.WarningMaxValue,
                parameterDefinition.WarningMinValue,
                0,
                uint.MaxValue,
                0,
                conversionName,
                parameterDefinition.Groups.ToList(),
                parameterDefinition.Identifier,
                parameterDefinition.AppName,
                parameterDefinition.FormatString,
                parameterDefinition.Units);
        }

        public Parameter Create(
            ConfigItemNameInfo itemName,
                                ConfigProcessingItem configProcessingItem)
        {
            // The name is the identifier up to its first colon, e.g. "Oil:Engine" gives "Oil", and
            // an identifier without a colon is used whole. Defaults are a 0 to 100 range and
            // warning range, then 0, ushort.MaxValue and 0, no groups, "DefaultConversion" and
            // format "%5.2f".
            return new Parameter(
                configProcessingItem.Identifier,
                configProcessingItem.Identifier.Split(':')[0],
                string.Empty,
                100.0,
                0.0,
                100.0,
                0.0,
                0.0,
                ushort.MaxValue,
                0,
                "DefaultConversion",
                new List<string>(),
                configProcessingItem.Identifier,
                itemName.AppGroup,
                "%5.2f");
        }
    }
}
