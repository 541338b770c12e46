using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit
{
    internal static class PointExtensions
    {
        /// <summary>
        /// One point per distinct X, in ascending X, whose Y reduces all the Ys at that X, e.g. to
        /// their maximum.
        /// </summary>
        public static IEnumerable<Point> GroupAndReduce(this IEnumerable<Point> points, Func<IEnumerable<double>, double> reduce)
        {
            return points.GroupBy(p => p.X)
                .OrderBy(g => g.Key)
                .Select(g => new Point(g.Key, reduce(g.Select(p => p.Y))))
                .ToList();
        }
    }
}
