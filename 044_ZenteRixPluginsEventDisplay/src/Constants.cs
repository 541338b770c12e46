/*
 * Holds fixed display defaults, and builds the binding path and the width property name used for
 * each dynamic parameter column.
 */
namespace ZenteRix.Plugins.EventDisplay
{
    using System;

    /// <summary>
    /// Contains non-localisable values within the namespace.
    /// </summary>
    internal class Constants
    {
        public const int DefaultFontSize = 12;
        public const string DefaultFontFamily = "Segoe UI";
        public const string DefaultAlternationIndexZeroRowBackColour = "#FF1C1C1C";
        public const string DefaultAlternationIndexOneRowBackColour = "#FF0F0F0F";
        /// <summary>
        /// The parameter column binding passes this count to its display index converter as the
        /// converter parameter.
        /// </summary>
        public const int DefaultNumberOfStaticColumns = 6;
        public const string DefaultColumnWidth = "Auto";

        public static string ParameterColumnViewModelBindingString(Guid id)
        {
            // Uses the Guid's default hyphenated text form inside the indexer.
            return $"EventData.ParameterDataControllers[{id}].Value";
        }
        public static string ParameterColumnWidthProperty(int index)
        {
            // For example, index 3 gives "ParameterColumn[3]".
            return $"ParameterColumn[{index}]";
        }
    }
}
