/*
 * Turns parameter display items, keyed by instance identifier, into snapshot output: either handed
 * unchanged to the injected export helper for a data file, or built into tab-separated clipboard
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
    internal class SnapshotHelper : ISnapshotHelper
    {
        private readonly IDataExportHelper dataExportHelper;

        public SnapshotHelper(IDataExportHelper dataExportHelper)
        {
            this.dataExportHelper = dataExportHelper;
        }

        /// <summary>
        /// Generate Snap Shot value to a datafile
        /// </summary>
        public void GenerateSnapshotToDataFile(string displayName, Dictionary<Guid, ParameterDisplayItem> displayItems)
        {
            // File writing is left entirely to the export helper; the display name and items pass
            // straight through.
            dataExportHelper.GenerateSnapshotToFile(displayName, displayItems);
        }

        /// <summary>
        /// Generates the text to copy to the clipboard.  Outputs in DisplayName=tab=Value+DisplayVal=tab DisplayUnits new line format
        /// </summary>
        /// <returns>Text data that can be placed on a clipboard</returns>
        public string GetTextToCopyToClipboard(bool selectedItems, Dictionary<Guid, ParameterDisplayItem> displayItems)
        {
            StringBuilder stringToOutput = new StringBuilder();

            IEnumerable<KeyValuePair<Guid, ParameterDisplayItem>> items;
            // False outputs every entry; true keeps only items with IsSelected set, so with none
            // selected the result is an empty string.
            if (!selectedItems)
            {
                items = displayItems;
            }
            else
            {
                items = displayItems.Where((d) => d.Value.IsSelected);
            }

            // Lines follow dictionary enumeration order; for example name Speed, value 12.5 and
            // units km/h give "Speed\t12.5\tkm/h" followed by Environment.NewLine.
            foreach (KeyValuePair<Guid, ParameterDisplayItem> d in items)
            {
                stringToOutput.Append(d.Value.DisplayName);
                stringToOutput.Append("\t");
                stringToOutput.Append(d.Value.FormattedValue);
                stringToOutput.Append("\t");
                stringToOutput.Append(d.Value.DisplayUnits);
                stringToOutput.AppendLine();
            }

            return stringToOutput.ToString();
        }
    }
}
