/*
 * Computes legend column widths and the legend's total pixel width. It works from the widest name,
 * value and units text seen so far, the status icon width and the number of sessions in the
 * compare set. Callers feed measurements through UpdateMaximums and UpdateStringVars; those two,
 * UpdateVisibility and ReCalculateColumnWidths each rebuild ColumnWidths and TotalWidth at once.
 * Changing the session count or the reference column only stores a value, so
 * ReCalculateColumnWidths or another update must follow before the new layout shows. Measured
 * widths only grow through UpdateMaximums until Reset zeroes them.
 */
#region Using Directives

using System;

#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.Legend
{
    internal sealed class LegendConfiguration
    {
        /// <summary>
        /// Gap added before each column and after the units column when summing TotalWidth;
        /// ColumnWidths itself holds the widths without it.
        /// </summary>
        internal const int PaddingBetweenItems = 4;

        private int columnNameWidth;
        private int columnReferenceWidth;
        private int columnStatusWidth;
        private int columnUnitsWidth;
        private int columnValueWidth;
        
        /// <summary>
        /// Filled in order: the name, then for each session a status, a value and, with the
        /// reference column on, a reference-delta column, and last the units; each recalculation
        /// replaces it with a new array.
        /// </summary>
        public int[] ColumnWidths;
        private int referenceDeltaWidthOffset;
        private int numberOfCompareSetSessions = 1;
        private bool showReferenceColumn;

        public bool LegendIsVisible { get; private set; }

        public int StringHeight { get; private set; }

        public int TotalWidth { get; private set; }

        /// <summary>
        /// Copies every field from the other instance; ColumnWidths is an array reference, so both
        /// instances share one array until either of them recalculates.
        /// </summary>
        internal void Clone(LegendConfiguration existingConfiguration)
        {
            referenceDeltaWidthOffset = existingConfiguration.referenceDeltaWidthOffset;
            numberOfCompareSetSessions = existingConfiguration.numberOfCompareSetSessions;
            showReferenceColumn = existingConfiguration.showReferenceColumn;
            columnReferenceWidth = existingConfiguration.columnReferenceWidth;
            columnStatusWidth = existingConfiguration.columnStatusWidth;
            columnUnitsWidth = existingConfiguration.columnUnitsWidth;
            columnValueWidth = existingConfiguration.columnValueWidth;
            columnNameWidth = existingConfiguration.columnNameWidth;

            LegendIsVisible = existingConfiguration.LegendIsVisible;
            ColumnWidths = existingConfiguration.ColumnWidths;
            StringHeight = existingConfiguration.StringHeight;
            TotalWidth = existingConfiguration.TotalWidth;
        }

        internal void DisableReferenceColumn()
        {
            showReferenceColumn = false;
        }

        internal void EnableReferenceColumn()
        {
            showReferenceColumn = true;
        }

        internal void ReCalculateColumnWidths()
        {
            CalculateColumnAndTotalWidths();
        }

        /// <summary>
        /// Zeroes the measured widths, sets the session count back to 1 and turns the reference
        /// flag off, without recalculating; visibility, the reference-delta offset and the last
        /// ColumnWidths stay as they were.
        /// </summary>
        internal void Reset()
        {
            numberOfCompareSetSessions = 1;
            showReferenceColumn = false;

            columnStatusWidth = 0;
            columnUnitsWidth = 0;
            columnValueWidth = 0;
            columnNameWidth = 0;

            StringHeight = 0;
            TotalWidth = 0;
        }

        /// <summary>
        /// Keeps each width as a running maximum, so a shorter string never shrinks a column.
        /// </summary>
        internal void UpdateMaximums(int nameWidth, int valueWidth, int unitsWidth)
        {
            columnNameWidth = Math.Max(columnNameWidth, nameWidth);
            columnValueWidth = Math.Max(columnValueWidth, valueWidth);
            columnUnitsWidth = Math.Max(columnUnitsWidth, unitsWidth);
            CalculateColumnAndTotalWidths();
        }

        internal void UpdateSessionCountInCompareSet(int numberOfSessionsInSet)
        {
            numberOfCompareSetSessions = numberOfSessionsInSet;
        }

        internal void UpdateStringVars(int stringHeight, int statusWidth, int referenceDeltaTextWidthOffset)
        {
            columnStatusWidth = statusWidth;
            StringHeight = stringHeight;
            referenceDeltaWidthOffset = referenceDeltaTextWidthOffset;

            CalculateColumnAndTotalWidths();
        }

        internal void UpdateVisibility(bool legendIsVisible)
        {
            LegendIsVisible = legendIsVisible;
            CalculateColumnAndTotalWidths();
        }

        private void CalculateColumnAndTotalWidths()
        {
            // Two fixed columns (name and units) plus two or three per session; for example, 2
            // sessions with the reference column give 2 + 3*2 = 8 entries.
            var numberOfColumns = 2;
            if (showReferenceColumn)
            {
                numberOfColumns += 3 * numberOfCompareSetSessions;
            }
            else
            {
                numberOfColumns += 2 * numberOfCompareSetSessions;
            }

            var columnWidths = new int[numberOfColumns];
            var currentColumnIndex = 0;

            // width of status is the width of the icon (also used to render results per second and time based in the graph)
            columnWidths[currentColumnIndex] = columnNameWidth;
            currentColumnIndex++;

            for (var i = 0; i < numberOfCompareSetSessions; i++)
            {
                if (i > 0)
                {
                    // Sessions after the first get a status column twice as wide.
                    columnWidths[currentColumnIndex] = (columnStatusWidth * 2);
                    currentColumnIndex++;
                }
                else
                {
                    columnWidths[currentColumnIndex] = columnStatusWidth;
                    currentColumnIndex++;
                }


                columnWidths[currentColumnIndex] = columnValueWidth;
                currentColumnIndex++;

                if (showReferenceColumn)
                {
                    columnWidths[currentColumnIndex] = columnValueWidth + referenceDeltaWidthOffset;
                    currentColumnIndex++;
                }
            }

            columnWidths[currentColumnIndex] = columnUnitsWidth;

            // Calculate column widths/characteristics
            ColumnWidths = columnWidths;

            // Width of name column
            TotalWidth = PaddingBetweenItems + columnNameWidth;

            // width of status column (also to render results per second and time based in the graph)
            for (var i = 0; i < numberOfCompareSetSessions; i++)
            {
                // Example with name 50, status 10, value 30, units 20, two sessions and no
                // reference column: the start is 4+50 = 54, the first session adds 4+10+4+30 to
                // reach 102, the second adds 4+20+4+30 to reach 160, and the units add 4+20+4 for
                // 188.
                if (i > 0)
                {
                    TotalWidth += PaddingBetweenItems + columnStatusWidth * 2 + PaddingBetweenItems + columnValueWidth;
                }
                else
                {
                    TotalWidth += PaddingBetweenItems + columnStatusWidth + PaddingBetweenItems + columnValueWidth;
                }

                // width of value columns
                if (showReferenceColumn)
                {
                    TotalWidth += PaddingBetweenItems + columnValueWidth + referenceDeltaWidthOffset;
                }
            }

            // width of units column
            TotalWidth += PaddingBetweenItems + columnUnitsWidth + PaddingBetweenItems;
        }
    }
}
