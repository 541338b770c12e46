/*
 * Formats x-axis values as lap numbers by treating each value as an index into the session's lap
 * list. SetLapNumbers must be called before any label is formatted.
 */
namespace ZenteRix.Plugins.SummaryDisplay.SciCharts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ZenteRix.Api.Data.Sessions;

    using SciChart.Charting.Visuals.Axes.LabelProviders;

    internal sealed class LapAxisLabelProvider : LabelProviderBase
    {
        private IList<short> lapNumbers;

        public override string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }

        public override string FormatLabel(IComparable dataValue)
        {
            // Example: with laps numbered 5, 6, 7, a value of 1 gives index 1 and the label "6";
            // an index of 3 or -1 gives an empty label.
            int xIndex = dataValue.ToInt();
            if (xIndex >= 0 && xIndex < lapNumbers.Count)
            {
                return lapNumbers[xIndex].ToString();
            }

            return string.Empty;
        }

        public void SetLapNumbers(ICompositeSessionController session)
        {
            // A null session gives an empty list, so every label is blank.
            this.lapNumbers = session != null ? session.Laps.Select(x => x.Number).ToList() : new List<short>();
        }
    }
}
