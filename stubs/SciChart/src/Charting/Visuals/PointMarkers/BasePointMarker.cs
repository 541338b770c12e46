// Stand-in for SciChart.Charting.Visuals.PointMarkers.BasePointMarker (SciChart WPF charts): base of the point markers a series draws at its points: a batch of points is begun, each point moved to and the batch drawn (a renderer calls these).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Drawing.Common;

namespace SciChart.Charting.Visuals.PointMarkers
{
    public abstract class BasePointMarker : Control, IDisposable
    {
        private readonly List<Point> batchCenters = new List<Point>();

        /// <summary>
        /// The series the marker is drawn for.
        /// </summary>
        public IRenderableSeries RenderableSeries { get; set; }

        public Color Fill { get; set; }

        public bool AntiAliasing { get; set; } = true;

        /// <summary>
        /// Starts a batch of points drawn on the context.
        /// </summary>
        public virtual void BeginBatch(IRenderContext2D context, Color? strokeColor, Color? fillColor)
        {
            batchCenters.Clear();
        }

        /// <summary>
        /// Adds the point at the position to the batch when it lies on the surface.
        /// </summary>
        public virtual void MoveTo(IRenderContext2D context, double x, double y, int index)
        {
            if (IsInBounds(x, y))
            {
                batchCenters.Add(new Point(x, y));
            }
        }

        public abstract void Draw(IRenderContext2D context, IEnumerable<Point> centers);

        /// <summary>
        /// Whether the position (in pixels) lies on the surface: not negative and a number.
        /// </summary>
        protected bool IsInBounds(double x, double y)
        {
            return !double.IsNaN(x) && !double.IsNaN(y) && x >= 0 && y >= 0;
        }

        public virtual void Dispose()
        {
            batchCenters.Clear();
        }
    }
}
