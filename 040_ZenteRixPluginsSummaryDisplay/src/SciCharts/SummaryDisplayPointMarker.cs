/*
 * A SciChart point marker that draws each point as a filled ellipse and, for points whose metadata
 * is flagged critical or warning, a larger transparent-filled ring around it. BeginBatch captures
 * the series metadata and clears the index list. MoveTo records the data index of each in-bounds
 * point, and Draw pairs the i-th center with the i-th recorded index to find its metadata. Pens
 * and brushes are created on the first Draw and reused until Dispose, so color or width changes
 * made after that do not reach the cached resources.
 */
namespace ZenteRix.Plugins.SummaryDisplay.SciCharts
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    using SciChart.Charting.Model.DataSeries;
    using SciChart.Charting.Visuals.PointMarkers;
    using SciChart.Core.Extensions;
    using SciChart.Drawing.Common;

    public class SummaryDisplayPointMarker : BasePointMarker
    {
        private IList<int> dataPointIndexes = new List<int>();

        private IPen2D criticalPen;

        private IList<IPointMetadata> dataPointMetadata;

        private IBrush2D fillBrush;

        private IBrush2D transparentBrush;

        private IPen2D normalPen;

        private IPen2D warningPen;

        public int CriticalHighlightBorderWidth { get; set; }

        public Color CriticalHighlightColor { get; set; }

        public int CriticalHighlightGap { get; set; }

        public bool HighlightCriticalPoints { get; set; }

        public bool HighlightWarningPoints { get; set; }

        public int WarningHighlightBorderWidth { get; set; }

        public Color WarningHighlightColor { get; set; }

        public int WarningHighlightGap { get; set; }

        public override void BeginBatch(IRenderContext2D context, Color? strokeColor, Color? fillColor)
        {
            // The metadata list is taken only on the first batch; later batches reuse that same
            // list.
            dataPointMetadata = dataPointMetadata ?? RenderableSeries.DataSeries.Metadata;
            // A fresh list each batch keeps indexes from a previous batch from shifting the
            // pairing with this batch's centers.
            dataPointIndexes = new List<int>();
            base.BeginBatch(context, strokeColor, fillColor);
        }

        public override void Dispose()
        {
            base.Dispose();

            normalPen.SafeDispose();
            warningPen.SafeDispose();
            criticalPen.SafeDispose();
            fillBrush.SafeDispose();
            transparentBrush.SafeDispose();
        }

        public override void Draw(IRenderContext2D context, IEnumerable<Point> centers)
        {
            TryCacheResources(context);

            var pointsArray = centers.ToArray();

            // Example: Width 9, CriticalHighlightBorderWidth 2 and CriticalHighlightGap 3 give a
            // ring 14 wide, centered on the same point so it encloses the 9-wide marker.
            double criticalHeight = Height + CriticalHighlightBorderWidth + CriticalHighlightGap;
            double criticalWidth = Width + CriticalHighlightBorderWidth + CriticalHighlightGap;
            double warningHeight = Height + WarningHighlightBorderWidth + WarningHighlightGap;
            double warningWidth = Width + WarningHighlightBorderWidth + WarningHighlightGap;

            for (int i = 0; i < pointsArray.Length; i++)
            {
                Point point = pointsArray[i];

                // Draw relies on centers arriving in the same order and count as the indexes
                // recorded in MoveTo. Metadata of another type, or null, draws no ring.
                var metadata = dataPointMetadata[dataPointIndexes[i]] as SummaryDisplayPointMetaData;

                if (metadata != null)
                {
                    // When a point is both critical and warning, only the critical ring is drawn.
                    if (metadata.IsCritical)
                    {
                        context.DrawEllipse(criticalPen, transparentBrush, point, criticalWidth, criticalHeight);
                    }
                    else if (metadata.IsWarning)
                    {
                        context.DrawEllipse(warningPen, transparentBrush, point, warningWidth, warningHeight);
                    }
                }

                // The normal marker is drawn after any ring so it sits on top of it.
                context.DrawEllipse(normalPen, fillBrush, point, Width, Height);
            }
        }

        public override void MoveTo(IRenderContext2D context, double x, double y, int index)
        {
            // Only in-bounds points are recorded, and the position of each index in this list is
            // what links it to a center in Draw.
            if (IsInBounds(x, y))
            {
                dataPointIndexes.Add(index);
            }

            base.MoveTo(context, x, y, index);
        }

        private void TryCacheResources(IRenderContext2D context)
        {
            // The normal pen uses the fill color with zero thickness, so the marker has no visible
            // outline beyond its fill.
            normalPen = normalPen ?? context.CreatePen(Fill, AntiAliasing, 0, Opacity);
            warningPen = warningPen ?? context.CreatePen(WarningHighlightColor, AntiAliasing, WarningHighlightBorderWidth, Opacity);
            criticalPen = criticalPen ?? context.CreatePen(CriticalHighlightColor, AntiAliasing, CriticalHighlightBorderWidth, Opacity);
            fillBrush = fillBrush ?? context.CreateBrush(Fill);
            transparentBrush = transparentBrush ?? context.CreateBrush(Colors.Transparent);
        }
    }
}
