/*
 * Places an axis's major ticks at equal pixel spacing along the whole axis, whatever their data
 * values, so each bin edge gets an even slot. Minor tick coordinates stay at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Platform;

using SciChart.Charting.Numerics.CoordinateProviders;

namespace ZenteRix.Plugins.HistogramDisplay.Helpers {
    internal sealed class TickCoordinatesProvider : DefaultTickCoordinatesProvider {
        public override TickCoordinates GetTickCoordinates(IList<double> minorTicks, IList<double> majorTicks) {
            // An empty major tick list is rejected before any coordinates are built.
            Guard.GreaterThanOrEqualTo(majorTicks.Count, 1, "Because we should always have at least one tick.", null);

            TickCoordinates tickCoordinates = new TickCoordinates(
                minorTicks.ToArray(),
                majorTicks.ToArray(),
                new float[minorTicks.Count],
                new float[majorTicks.Count]);
            
            double axisSize = ParentAxis.GetAxisSize();

            Int32 majorTickCount = majorTicks.Count;

            // A single tick has no gap to divide by, so it goes at the start offset alone.
            if (majorTickCount == 1) {
                tickCoordinates.MajorTickCoordinates[0] = 0.1f;
                return tickCoordinates;
            }

            // The axis length is split into majorTickCount-1 gaps. A 400-pixel axis with 5 ticks
            // puts them at 0.1, 100.1, 200.1, 300.1 and 400.1.
            Single step = (float)axisSize / (majorTickCount - 1);
            Single currentPosition = 0.1f;
            
            for (Int32 i = 0; i < tickCoordinates.MajorTickCoordinates.Length; i++) {
                tickCoordinates.MajorTickCoordinates[i] = currentPosition;
                currentPosition += step;
            }

            return tickCoordinates;
        }
    }
}
