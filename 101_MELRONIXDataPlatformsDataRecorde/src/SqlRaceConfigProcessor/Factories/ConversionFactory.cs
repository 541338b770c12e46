/*
 * Builds SQL Race conversions from configuration definitions. An event gets exactly three
 * conversions, one per slot: a text conversion when that slot's definition has input and string
 * values, otherwise a one-to-one rational conversion named after the event and slot. A parameter
 * gets a text conversion under the same condition and null otherwise, which
 * ParameterDefinitionFactory turns into the "DefaultConversion" name.
 */
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using MELRONIX.DataPlatforms.Functions.Services.SECU;
using PRIDETIX.SqlRace.Domain;
using EventDefinition = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.EventDefinition;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    /// <summary>
    ///     Is responsible for creating all conversions for events and parameters.
    /// </summary>
    internal class ConversionFactory : IConversionFactory
    {
        // As in ParameterFactory, the shared pipeline's VPS flag and expression
        // serializer are kept; nothing in the tree shows how they change the conversions made here.
        private readonly IExpressionJsonSerializer expressionJsonSerializer;
        private readonly bool recordVpsSessions;

        /// <summary>
        /// Leaves the serializer null and the VPS flag false.
        /// </summary>
        public ConversionFactory()
        {
        }

        public ConversionFactory(IExpressionJsonSerializer expressionJsonSerializer, bool recordVpsSessions)
        {
            this.expressionJsonSerializer = expressionJsonSerializer;
            this.recordVpsSessions = recordVpsSessions;
        }

        public IReadOnlyList<ConversionBase> CreateEventConversionBases(EventDefinition eventDefinition)
        {
            var conversions = new List<ConversionBase>();
            // Units and FormatStrings are indexed by slot in both branches, so each needs at least
            // three entries whatever ConversionDefinitions holds.
            for (var i = 0; i < 3; i++)
            {
                // The Count check makes sure slot i exists before it is indexed, so a shorter
                // list falls back to the 1:1 conversion for the missing slots.
                if (eventDefinition.ConversionDefinitions.Count > i &&
                    eventDefinition.ConversionDefinitions[i] != null &&
                    eventDefinition.ConversionDefinitions[i]?.InputValues.Count > 0 &&
                    eventDefinition.ConversionDefinitions[i]?.StringValues.Count > 0)
                {
                    // The slot's input and string values are passed as arrays in list order,
                    // together with its identifier and default value.
                    conversions.Add(
                        new TextConversion(
                            eventDefinition.ConversionDefinitions[i]?.ConversionIdentifier,
                            eventDefinition.Units[i],
                            eventDefinition.FormatStrings[i],
                            eventDefinition.ConversionDefinitions[i]?.InputValues.ToArray(),
                            eventDefinition.ConversionDefinitions[i]?.StringValues.ToArray(),
                            eventDefinition.ConversionDefinitions[i]?.DefaultValue));
                }
                else
                {
                    // The name combines event name and slot, e.g. event "Gear" at slot 1 gives
                    // "Gear_1_1_TO_1_CONV", so the three slots of one event get distinct names.
                    conversions.Add(
                        RationalConversion.CreateSimple1To1Conversion(
                            $"{eventDefinition.Name}_{i}_1_TO_1_CONV",
                            eventDefinition.Units[i],
                            eventDefinition.FormatStrings[i]));
                }
            }

            return conversions;
        }

        public ConversionBase CreateParameterConversionBase(ParameterDefinition parameterDefinition)
        {
            // The property pattern needs a non-null definition with at least one input value and
            // one string value; a missing or partly empty definition yields null.
            return parameterDefinition.TextConversionDefinition is
                       { InputValues.Count: > 0, StringValues.Count: > 0 }
                       ? new TextConversion(
                             parameterDefinition.TextConversionDefinition.ConversionIdentifier,
                             parameterDefinition.Units,
                             parameterDefinition.FormatString,
                             parameterDefinition.TextConversionDefinition.InputValues.ToArray(),
                             parameterDefinition.TextConversionDefinition.StringValues.ToArray(),
                             parameterDefinition.TextConversionDefinition.DefaultValue)
                       : null;
        }
    }
}
