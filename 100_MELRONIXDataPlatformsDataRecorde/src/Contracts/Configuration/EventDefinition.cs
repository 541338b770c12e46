/*
 * Describes one event type: its text identifier and numeric definition id, name, owning app,
 * description and priority. It also holds lists of groups, data types, format strings, units and
 * text conversions.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    public class EventDefinition
    {
        /// <summary>
        /// Identifier is text and DefinitionId is a separate number; the constructor sets each one
        /// independently from its own argument.
        /// </summary>
        public readonly string Identifier;
        public readonly string Name;
        public readonly uint DefinitionId;
        public readonly string AppName;
        public readonly string Description;
        public readonly EventPriority EventPriority;
        /// <summary>
        /// Holds plain strings, not GroupDefinition objects.
        /// </summary>
        public readonly IReadOnlyList<string> Groups;
        /// <summary>
        /// The constructor does not check that these four lists have matching lengths, so code that
        /// indexes them together must check the lengths itself.
        /// </summary>
        public readonly IReadOnlyList<DataType> DataTypes;
        public readonly IReadOnlyList<string> FormatStrings;
        public readonly IReadOnlyList<string> Units;
        public readonly IReadOnlyList<TextConversionDefinition> ConversionDefinitions;

        /// <summary>
        /// Assigns every argument unchanged; the lists are kept by reference, so later changes to a
        /// mutable source list show through.
        /// </summary>
        public EventDefinition(string identifier, string name, uint definitionId,
            string appName, string description, EventPriority eventPriority,
            IReadOnlyList<string> groups,
            IReadOnlyList<DataType> dataTypes,
            IReadOnlyList<string> formatStrings,
            IReadOnlyList<string> units,
            IReadOnlyList<TextConversionDefinition> conversionDefinitions)
        {
            Identifier = identifier;
            Name = name;
            DefinitionId = definitionId;
            AppName = appName;
            Description = description;
            EventPriority = eventPriority;
            Groups = groups;
            DataTypes = dataTypes;
            FormatStrings = formatStrings;
            Units = units;
            ConversionDefinitions = conversionDefinitions;
        }
    }
}
