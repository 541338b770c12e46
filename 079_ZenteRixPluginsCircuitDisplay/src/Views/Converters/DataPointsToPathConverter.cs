/*
 * Turns a list of points into a frozen, single-figure path geometry of straight line segments, and
 * closes the figure when the first and last points are equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Converters
{
    internal sealed class DataPointsToPathConverter : OneWayValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PathGeometry pathGeometry = null;

            // A null, non-List or empty input returns null; a single point gives a closed figure
            // with no segments.
            if (value is List<Point> points && points.Any())
            {
                pathGeometry = new PathGeometry
                {
                    Figures = new PathFigureCollection
                    {
                        new PathFigure(points.First(), points.Skip(1).Select(p => new LineSegment(p, isStroked: true)), points.First() == points.Last())
                    }
                };

                // freeze the PathGeometry for performance gains
                pathGeometry.Freeze();
            }

            return pathGeometry;
        }
    }
}
