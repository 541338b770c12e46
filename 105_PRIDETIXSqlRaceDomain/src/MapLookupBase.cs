/*
 * Recursively bisects an ascending breakpoint array between start and end for the cell holding a
 * value.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    internal class MapLookupBase
    {
        protected int LocateValueCell(double[] breakpoints, int start, int end, double value)
        {
            var middleIndex = Convert.ToInt32(start + (end - start) / 2);

            if (breakpoints[end].Equals(value))
            {
                return end;
            }
            // Example: breakpoints {0,10,20,30}, value 15. The ranges go (0,3), then (1,3), then
            // (1,2), which are adjacent, so it returns 1.
            if (start + 1 == end)
            {
                return start;
            }

            if (breakpoints[middleIndex].Equals(value))
            {
                return middleIndex;
            }
            if (breakpoints[middleIndex] > value)
            {
                return LocateValueCell(breakpoints, start, middleIndex, value);
            }

            return LocateValueCell(breakpoints, middleIndex, end, value);
        }
    }
}
