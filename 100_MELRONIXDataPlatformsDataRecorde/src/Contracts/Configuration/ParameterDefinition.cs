/*
 * Describes one recorded parameter: identity, owning app, groups, units and data type, and display
 * format. It also holds normal and warning limits, sampling frequencies, flags for row and synchro
 * data, and a text conversion and a formula definition.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    public class ParameterDefinition
    {
        public readonly string Identifier;
        public readonly string Name;
        public readonly string AppName;
        public readonly string Description;
        public readonly IReadOnlyList<string> Groups;
        public readonly string Units;
        public readonly DataType DataType;
        public readonly string FormatString;
        /// <summary>
        /// The limits are plain doubles; nothing here checks that a minimum is at most its maximum
        /// or that the warning limits fall inside the normal ones.
        /// </summary>
        public readonly double MinValue;
        public readonly double MaxValue;
        public readonly double WarningMinValue;
        public readonly double WarningMaxValue;
        /// <summary>
        /// Holds a list of frequencies, so one parameter can be sampled at more than one rate; the
        /// list is stored as given.
        /// </summary>
        public readonly IReadOnlyList<double> Frequencies;
        public readonly bool IncludesRowData;
        public readonly bool IncludesSynchroData;
        /// <summary>
        /// Both references are stored without a null check, so consumers must handle a parameter
        /// that has no conversion or no formula.
        /// </summary>
        public readonly TextConversionDefinition TextConversionDefinition;
        public readonly FormulaDefinition FormulaDefinition;
     
        /// <summary>
        /// Assigns seventeen positional arguments one to one without validation. The order is easy
        /// to get wrong where neighbours share a type: the first four strings, or the four limit
        /// doubles, which must be passed as min, max, warning min, warning max.
        /// </summary>
        public ParameterDefinition(string identifier, string name, string appName, string description,
            IReadOnlyList<string> groups, string units, DataType dataType, string formatString,
            double minValue, double maxValue, double warningMinValue, double warningMaxValue,
            IReadOnlyList<double> frequencies, bool includesRowData, bool includesSynchroData,
            TextConversionDefinition textConversionDefinition, FormulaDefinition formulaDefinition)
        {
            Identifier = identifier;
            Name = name;
            AppName = appName;
            Description = description;
            Groups = groups;
            Units = units;
            DataType = dataType;
            FormatString = formatString;
            MinValue = minValue;
            MaxValue = maxValue;
            WarningMinValue = warningMinValue;
            WarningMaxValue = warningMaxValue;
            Frequencies = frequencies;
            IncludesRowData = includesRowData;
            IncludesSynchroData = includesSynchroData;
            TextConversionDefinition = textConversionDefinition;
            FormulaDefinition = formulaDefinition;
        }
    }
}
