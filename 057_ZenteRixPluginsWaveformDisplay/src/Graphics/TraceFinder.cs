/*
 * Hit-tests registered traces against a point. RegisterTrace stores each parameter's line
 * segments. TryFindTrace measures the distance from the point to every non-empty trace and returns
 * the ids of all traces tied at the smallest distance. There is no distance limit, so a non-empty
 * trace can be returned however far away it is.
 */
#region Using directives

using System;
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;

#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class TraceFinder : ITraceFinder, ITraceFinderConfiguration
    {
        /// <summary>
        /// Registration order is kept, and duplicate ids are not merged, so a parameter registered
        /// twice can appear twice in a result.
        /// </summary>
        private readonly IList<TraceData> traces = new List<TraceData>();

        #region ITraceFinder Members

        public bool TryFindTrace(GraphicsPoint point,
            out IReadOnlyList<Guid> parameterInstanceIdentifiers)
        {
            List<Guid> foundParameterInstanceIdentifiers = new List<Guid>();
            double smallestDistance = double.MaxValue;

            for (int i = 0; i < traces.Count; i++)
            {
                IReadOnlyList<GraphicsLine> lines = traces[i].Lines;

                if (lines.Count == 0)
                {
                    continue;
                }

                Guid parameterInstanceIdentifier = traces[i].ParameterId;

                double distanceToTrace = FindDistanceToTrace(point, lines);

                // Ties are tested with Is before the strict comparison, so all traces at an equal
                // distance are returned, while a smaller distance restarts the list.
                if (distanceToTrace.Is(smallestDistance))
                {
                    foundParameterInstanceIdentifiers.Add(parameterInstanceIdentifier);
                }
                else if (distanceToTrace < smallestDistance)
                {
                    foundParameterInstanceIdentifiers.Clear();
                    foundParameterInstanceIdentifiers.Add(parameterInstanceIdentifier);

                    smallestDistance = distanceToTrace;
                }
            }

            // Returns false with null when nothing is registered or when every registered trace
            // has no segments.
            if (foundParameterInstanceIdentifiers.Count > 0)
            {
                parameterInstanceIdentifiers = foundParameterInstanceIdentifiers;
                return true;
            }

            parameterInstanceIdentifiers = null;
            return false;
        }

        #endregion

        #region ITraceFinderConfiguration Members

        public void RegisterTrace(Guid parameterId, IReadOnlyList<GraphicsLine> lines)
        {
            // Stores the list reference as given, not a copy of its segments.
            traces.Add(new TraceData {ParameterId = parameterId, Lines = lines});
        }

        #endregion

        private static double FindDistanceToTrace(GraphicsPoint point, IReadOnlyList<GraphicsLine> lines)
        {
            double result = double.MaxValue;

            for (int i = 0; i < lines.Count; i++)
            {
                GraphicsLine line = lines[i];

                // Zero-length segments use plain point distance to their start.
                if (line.IsPoint)
                {
                    result = Math.Min(result, line.Start.DistanceTo(point));
                    continue;
                }

                // When the point falls within an axis-aligned segment's span, the distance is just
                // the perpendicular gap; for example, a vertical at x 10 spanning y 0 to 50 gives
                // 3 for the point (13, 20). Outside the span, the general DistanceTo is used.
                if (line.IsVertical)
                {
                    GraphicsInterval verticalSide = new GraphicsInterval(line.Start.Y, line.End.Y);

                    if (verticalSide.Contains(point.Y))
                    {
                        result = Math.Min(result, Math.Abs(point.X - line.Start.X));
                        continue;
                    }
                }

                if (line.IsHorizontal)
                {
                    GraphicsInterval horizontalSide = new GraphicsInterval(line.Start.X, line.End.X);

                    if (horizontalSide.Contains(point.X))
                    {
                        result = Math.Min(result, Math.Abs(point.Y - line.Start.Y));
                        continue;
                    }
                }

                result = Math.Min(result, line.DistanceTo(point));
            }

            return result;
        }

        private struct TraceData
        {
            public Guid ParameterId;

            public IReadOnlyList<GraphicsLine> Lines;
        }
    }
}
