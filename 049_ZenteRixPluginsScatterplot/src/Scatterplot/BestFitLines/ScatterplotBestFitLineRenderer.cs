using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;


namespace ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines
{
    /// <summary>
    /// Text and pixel position of one formula in the strip below the chart; an empty text marks a
    /// line whose formula is not drawn.
    /// </summary>
    internal struct FormulaDrawingDetail
    {
        public int X { get; }

        public int Y { get; }

        public string Text { get; }

        public FormulaDrawingDetail(string text, int x, int y)
        {
            Text = text;
            X = x;
            Y = y;
        }

        // Let structure consumers know if we can draw this formula
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(Text);
            }
        }
    }

    internal class ScatterplotBestFitLineRenderer : ScatterplotGraphicsItemBase, IScatterplotBestFitLineRenderer
    {
        public ScatterplotBestFitLineRenderer(ILogger logger, IScatterplotScene scene, IDisplayBorder border, IScatterplotDisplayModel displayModel, IScatterplotDataSetController scatterplotDataSetController) : base(logger, scene)
        {
            this.border = border;
            this.displayModel = displayModel;
            this.scatterplotDataSetController = scatterplotDataSetController;
            bestFitLineRenderDetails = new List<IBestFitLineRenderDetail>();
            // Any data or border change triggers a refresh, which recomputes pixels and formula
            // layout in OnUpdate.
            this.scatterplotDataSetController.ScatterplotDataSetUpdated += HandleScatterplotUpdated;
            this.border.Updated += HandleBorderUpdated;
        }

        public void EnableBestFitLineFormulas(bool enabled)
        {
            if (canDrawFormulas == enabled)
                return;

            // Resets the bottom margin to zero on any toggle; if formulas are turned on, the
            // layout pass sets the real height again.
            border.UpdateMarginGraphicsItemSize(this, Position.Bottom, 0);
            canDrawFormulas = enabled;
            RefreshGraphics();
        }

        public void EnableBestFitLines(bool enabled)
        {
            if (canDrawBestFitLines == enabled)
                return;

            canDrawBestFitLines = enabled;
            RefreshGraphics();
        }

        public double[] GetCurrentSampleSetCoefficients(Guid displaySetIdentifier)
        {
            return scatterplotDataSetController.GetCurrentSampleSetCoefficients(displaySetIdentifier);
        }

        public void RedrawReferenceLines()
        {
            // The unlocked reference lines are traced again on the next update.
            scatterplotDataSetController.UnlockReferenceLines();
            //Cascade lock and render flags down to all owned best fit line result sets
        }

        public void RemoveDeletedBestFitLineRenderDetails(IList<IBestFitLineParameterSet> parameterSets)
        {
            //Remove any best fit pixels that no longer have corresponding parameter sets
            for (int i = bestFitLineRenderDetails.Count - 1; i >= 0; i--)
            {
                var found = false;
                foreach (var parameterSet in parameterSets)
                {
                    if (parameterSet.InstanceIdentifier == bestFitLineRenderDetails[i].BestFitLineResultSet.BestFitLineParameterSetIdentifier)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    bestFitLineRenderDetails.RemoveAt(i);
                }
            }
        }

        public void RemoveDisplaySetBestFitRenderDetails(Guid instanceIdentifier)
        {
            // Iterates backwards so removing an entry does not skip the one after it.
            for (int i = bestFitLineRenderDetails.Count - 1; i >= 0; i--)
            {
                var bestFitLineIndex = bestFitLineRenderDetails[i];
                if (bestFitLineIndex.BestFitLineResultSet.DisplaySetIdentifier == instanceIdentifier)
                    bestFitLineRenderDetails.Remove(bestFitLineIndex);
            }
        }

        protected override void OnDisposeManagedResources()
        {
            scatterplotDataSetController.ScatterplotDataSetUpdated -= HandleScatterplotUpdated;
            border.Updated -= HandleBorderUpdated;
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Enabled)
                return;

            if (canDrawBestFitLines)
                DrawBestFitLines(graphics);

            if (canDrawFormulas)
                DrawBestFitFormulas(graphics);
        }

        protected override void OnInitialize()
        {
            // Registers this item for the bottom margin strip that holds the formulas, starting at
            // zero height.
            border.RegisterMarginGraphicsItem(this, 2, Position.Bottom, 0);
            border.Updated -= HandleBorderUpdated;
            border.Updated += HandleBorderUpdated;
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            bool shouldRender = ShouldRender();
            bool recalculatePixelCollections = shouldRender && (canDrawBestFitLines || canDrawFormulas);

            // When nothing can be drawn, the first pass clears the margin and asks for one full
            // redraw to remove the old lines; later passes return NeverDraw.
            if (!shouldRender)
            {
                if (Enabled)
                {
                    Enabled = false;

                    //The formula should be removed and the drawing space should be cleared out
                    border.UpdateMarginGraphicsItemSize(this, Position.Bottom, 0);

                    //lines only need to be updated if they were drawn before, but now should no longer be drawn
                    return RenderType.All;
                }
                return RenderType.None;
            }

            // update the in-memory points rendered for each best fit line
            // Does not calculate formulae
            if (recalculatePixelCollections)
            {
                // get pixel data for best fit lines.
                PopulateBestFitPixelCollections();

                // Get pixel data for reference lines.
                PopulateReferencePixelCollections();
            }

            // only process formulae if we can draw them
            if (canDrawFormulas)
                PopulateFormulaCollection(graphics, conversions);

            Enabled = true;
            //call should always render when we return
            return RenderType.All;
        }

        private void DrawBestFitFormulas(IGraphics graphics)
        {
            //Draw all the formulae on top
            //Retrieve formula from a best fit result set and render it with particular colors.
            //Retrieve drawing information (X and Y) from the renderDetail
            foreach (var renderDetail in bestFitLineRenderDetails.Where(x => x.FormulaDrawingDetail.IsValid))
            {
                var detail = renderDetail.FormulaDrawingDetail;
                var resultSet = renderDetail.BestFitLineResultSet;
                graphics.Draw(detail.Text, detail.X, detail.Y, Scene.Font, resultSet.ColorDetail.Color, Scene.Background.DrawingColor);
            }
        }

        private void DrawBestFitLines(IGraphics graphics)
        {
            foreach (var renderDetail in bestFitLineRenderDetails)
            {
                if (renderDetail.Pixels.Count == 0)
                    continue;
                
                var lastPoint = renderDetail.Pixels[0];
                var color = renderDetail.BestFitLineResultSet.ColorDetail.Color;
                
                // We need to inspect the first pixel on this best fit line and check to see if it
                // lies within our margins - if that's the case and the best fit line is not for
                // a Reference Line, then we ought to draw the missing line until
                // the margins. If the lines are reference lines, we ought to neither extend to
                // -infinity or to the plot margin.
                var plotPt = renderDetail.Pixels[0];
                // A best-fit line that begins inside the plot is extended vertically to the nearer
                // of the top or bottom edge, where it left the visible range. Reference lines stay
                // within their own limits.
                if ((plotPt.X > border.ActualLeft) &&
                    !renderDetail.BestFitLineResultSet.IsReference)
                {
                    graphics.Draw(plotPt.X, GetEntryOrExitYPixel(plotPt.Y), plotPt.X, plotPt.Y, color);
                }

                foreach (GraphicsPoint newPoint in renderDetail.Pixels)
                {
                    // Draw rational lines (~45 or less degrees) using DrawPoint, and irrational lines
                    // (~ greater than 45+ degrees) using DrawLine
                    var difference = Math.Abs(newPoint.Y - lastPoint.Y);

                    // Neighbouring pixels at most one row apart are joined by points; steeper
                    // steps get a segment so the line has no gaps.
                    if (difference <= 1)
                    {
                        graphics.DrawPoint(newPoint.X, newPoint.Y, color);
                    }
                    else if ((newPoint.X - lastPoint.X) == 1)
                    {
                        graphics.Draw(lastPoint.X, lastPoint.Y, newPoint.X, newPoint.Y, color);
                    }
                    else
                    {
                        var midwayPlotHeight = GetEntryOrExitYPixel(lastPoint.Y);

                        graphics.Draw(lastPoint.X, lastPoint.Y, lastPoint.X, midwayPlotHeight, color);
                        graphics.Draw(newPoint.X, midwayPlotHeight, newPoint.X, newPoint.Y, color);
                    }

                    lastPoint = newPoint;
                }

                // Do the same thing for the last point on the best fit line.
                var rightmostPlotPt = renderDetail.Pixels[renderDetail.Pixels.Count - 1];
                if ((rightmostPlotPt.X < border.ActualRight) &&
                    !renderDetail.BestFitLineResultSet.IsReference)
                {
                    //draw from the right most point
                    graphics.Draw(rightmostPlotPt.X, rightmostPlotPt.Y, rightmostPlotPt.X, GetEntryOrExitYPixel(rightmostPlotPt.Y), color);
                }
            }
        }

        private IList<string> FetchFormulae()
        {
            var formulae = new List<string>();
            //For every display set that we have rendering details for, we should have a single
            //best fit line result set. We use this to determine what formula to display.
            foreach (var renderDetail in bestFitLineRenderDetails)
            {
                formulae.Add(renderDetail.BestFitLineResultSet.GetFormula());
            }
            return formulae;
        }

        private static float GetActualValueFromPixelValue(float pixel, int pixelRangeStart, int pixelRange, float actualRangeStart, float actualRange)
        {
            var percentOfPixelRange = (pixel - pixelRangeStart) / pixelRange;
            return actualRangeStart + (percentOfPixelRange * actualRange);
        }

        /// <summary>
        /// Returns the plot edge nearer to y. With top 10, bottom 210 and y 150 the distances are
        /// 140 and 60, so the bottom edge is returned.
        /// </summary>
        private int GetEntryOrExitYPixel(int y)
        {
            var plotTopBoundary = y - border.ActualTop;
            var plotBottomBoundary = border.ActualBottom - y;

            if (plotTopBoundary >= plotBottomBoundary)
                return border.ActualBottom;
            else
                return border.ActualTop;
        }

        private GraphicsPoint GetRendererStartPosition(IGraphicsConversions conversions)
        {
            var borderHeight = border.GetPosition(conversions, this, Position.Bottom);
            // logicalLeft is always 0 since the number of indices determines
            // how we stack formulas and when we should place them on a new row.
            GraphicsPoint startPosition = new GraphicsPoint(0, conversions.DataToPixelY(borderHeight));

            return startPosition;
        }

        private void HandleBorderUpdated(object sender, EventArgs eventArgs)
        {
            RefreshGraphics();
        }

        private void HandleScatterplotUpdated(object sender, EventArgs e)
        {
            RefreshGraphics();
        }

        private void PopulateBestFitPixelCollections()
        {
            var borderRectLeft = border.ActualLeft;
            var borderRectRight = border.ActualRight;
            var borderRectWidth = borderRectRight - borderRectLeft;

            var borderRectTop = border.ActualTop;
            var borderRectBottom = border.ActualBottom;
            var borderRectHeight = borderRectBottom - borderRectTop;

            //Best fit detection
            foreach (var resultSet in scatterplotDataSetController.BestFitLineResultSets)
            {
                //Draw line only for best fit lines
                if (!resultSet.IsReference)
                {
                    IScatterplotRenderDetails scatterplotDetails = null;

                    // retrieve corresponding scatterplot details by map identifier
                    if (TryGetScatterplotRenderDetails(resultSet.DisplaySetIdentifier, ref scatterplotDetails))
                    {
                        List<GraphicsPoint> bestFitPixels = new List<GraphicsPoint>();
                        
                        if (resultSet.Coefficients.Length != 0)
                        {
                            float xAxis_actual_rangeStart = (float)scatterplotDetails.XAxis.Minimum;
                            float xAxis_actual_range = (float)scatterplotDetails.XAxis.Maximum - xAxis_actual_rangeStart;
                            float yAxis_actual_rangeStart = (float)scatterplotDetails.YAxis.Minimum;
                            float yAxis_actual_rangeEnd = (float)scatterplotDetails.YAxis.Maximum;
                            float yAxis_actual_range = yAxis_actual_rangeEnd - yAxis_actual_rangeStart;

                            // for every pixel in x range
                            for (int plotXPixel = borderRectLeft; plotXPixel <= borderRectRight; plotXPixel++)
                            {
                                if (TryGetYPixelFromXPixel(plotXPixel, borderRectWidth, borderRectLeft, xAxis_actual_range, xAxis_actual_rangeStart, resultSet.Coefficients, borderRectHeight, borderRectTop, yAxis_actual_range, yAxis_actual_rangeEnd, out int plotYPixel))
                                {
                                    bestFitPixels.Add(new GraphicsPoint(plotXPixel, plotYPixel));
                                }
                            }
                        }
                        // Render details are matched on both parameter set and display set, so one
                        // parameter set can have a line in each display set.
                        IBestFitLineRenderDetail bestFitLineRenderDetail = null;
                        if (TryGetBestFitLineRenderDetail(resultSet.BestFitLineParameterSetIdentifier, resultSet.DisplaySetIdentifier, ref bestFitLineRenderDetail))
                        {
                            bestFitLineRenderDetail.Pixels = bestFitPixels;
                            bestFitLineRenderDetail.BestFitLineResultSet = resultSet;
                        }
                        else
                        {
                            bestFitLineRenderDetails.Add(new BestFitLineRenderDetail(resultSet, bestFitPixels));
                        }
                    }
                }
            }
        }
        
        private void PopulateFormulaCollection(IGraphics graphics, IGraphicsConversions conversions)
        {
            //if no best fit line render details available, no need to do anything else
            if (!bestFitLineRenderDetails.Any())
            {
                return;
            }
            // only populate and calculate if we can show the formula
            IList<string> formulae = FetchFormulae();

            // Empty formulae are left out of the layout, so the bounding boxes line up only with
            // the non-empty formulae, in order. The loop below keeps a separate index into them
            // for that reason.
            IList<GraphicsRectangle> boundingBoxes = BestFitLineFormulaHelper.GetStackedWrappingLayout(formulae.Where(f => !f.Equals(string.Empty)).ToList(),
                                                                                                        GetRendererStartPosition(conversions),
                                                                                                        border.ActualWidth,
                                                                                                        graphics,
                                                                                                        Scene.Font);

            int index = 0;
            int boundingBoxIndex = 0;

            // Relies on FetchFormulae returning one entry per render detail in list order, so the
            // formula index and the render detail index stay the same.
            foreach (string formula in formulae)
            {
                IBestFitLineRenderDetail renderDetail = bestFitLineRenderDetails[index];
                if (!string.IsNullOrEmpty(formula))
                {
                    renderDetail.FormulaDrawingDetail = new FormulaDrawingDetail(formula, boundingBoxes[boundingBoxIndex].X, boundingBoxes[boundingBoxIndex].Y);
                    boundingBoxIndex++;
                }
                else
                {
                    renderDetail.FormulaDrawingDetail = new FormulaDrawingDetail(string.Empty, 0, 0);
                }
                index++;
            }

            // update margin graphics item size. the total height is the sum of the heights of the first box in each row
            var totalHeight = boundingBoxes.GroupBy(a => a.Top).Select(a => a.First()).Sum(a => a.Height);
            border.UpdateMarginGraphicsItemSize(this, Position.Bottom, totalHeight);
        }

        private void PopulateReferencePixelCollections()
        {
            var borderRectLeft = border.ActualLeft;
            var borderRectRight = border.ActualRight;
            var borderRectWidth = borderRectRight - borderRectLeft;

            var borderRectTop = border.ActualTop;
            var borderRectBottom = border.ActualBottom;
            var borderRectHeight = borderRectBottom - borderRectTop;

            //Reference line detection
            foreach (var resultSet in scatterplotDataSetController.BestFitLineResultSets)
            {
                //Find reference lines
                if (resultSet.IsReference && !resultSet.IsLocked)
                {
                    IScatterplotRenderDetails scatterplotDetails = null;

                    // retrieve corresponding scatterplot details by map identifier
                    if (TryGetScatterplotRenderDetails(resultSet.DisplaySetIdentifier, ref scatterplotDetails))
                    {
                        List<GraphicsPoint> bestFitPixels = new List<GraphicsPoint>();

                        if (resultSet.Coefficients.Length != 0)
                        {
                            //Get the reference line limits that might have been defined
                            IBestFitLineParameterSet parameterSet = displayModel.BestFitLineParameterSets.FirstOrDefault(ps => ps.InstanceIdentifier == resultSet.BestFitLineParameterSetIdentifier);
                            if (parameterSet != null)
                            {
                                int limitBorderRectLeft = borderRectLeft;
                                int limitBorderRectRight = borderRectRight;
                                int limitBorderRectWidth = borderRectWidth;
                                float limitXAxis_actual_rangeStart = (float)scatterplotDetails.XAxis.Minimum;
                                float limitXAxis_actual_rangeEnd = (float)scatterplotDetails.XAxis.Maximum;
                                float limitXAxis_actual_range = limitXAxis_actual_rangeEnd - limitXAxis_actual_rangeStart;
                                if (parameterSet.LimitXAxis)
                                {
                                    // Maps the limit values onto pixels linearly. With a plot
                                    // 100..500 px across an axis 0..10, limits 2..8 give 180..420
                                    // px.
                                    limitBorderRectLeft = (int)(borderRectLeft + ((borderRectRight - borderRectLeft) * ((parameterSet.XAxisMin - limitXAxis_actual_rangeStart) / limitXAxis_actual_range)));
                                    limitBorderRectRight = (int)(borderRectRight - ((borderRectRight - borderRectLeft) * ((limitXAxis_actual_rangeEnd - parameterSet.XAxisMax) / limitXAxis_actual_range)));
                                    limitBorderRectWidth = limitBorderRectRight - limitBorderRectLeft;
                                    limitXAxis_actual_rangeStart = (float)parameterSet.XAxisMin;
                                    limitXAxis_actual_rangeEnd = (float)parameterSet.XAxisMax;
                                    limitXAxis_actual_range = limitXAxis_actual_rangeEnd - limitXAxis_actual_rangeStart;
                                }
                                int limitBorderRectTop = borderRectTop;
                                int limitBorderRectHeight = borderRectHeight;
                                float limitYAxis_actual_rangeStart = (float)scatterplotDetails.YAxis.Minimum;
                                float limitYAxis_actual_rangeEnd = (float)scatterplotDetails.YAxis.Maximum;
                                float limitYAxis_actual_range = limitYAxis_actual_rangeEnd - limitYAxis_actual_rangeStart;
                                if (parameterSet.LimitYAxis)
                                {
                                    // Pixel y grows downwards, so a YAxisMax above the axis
                                    // maximum moves the top above the plot and a YAxisMin below
                                    // the axis minimum extends the bottom below it.
                                    limitBorderRectTop = (int)(borderRectTop - ((borderRectBottom - borderRectTop) * ((parameterSet.YAxisMax - limitYAxis_actual_rangeEnd) / limitYAxis_actual_range)));
                                    limitBorderRectHeight = ((int)(borderRectBottom + ((borderRectBottom - borderRectTop) * ((limitYAxis_actual_rangeStart - parameterSet.YAxisMin) / limitYAxis_actual_range))) - limitBorderRectTop);
                                    limitYAxis_actual_rangeStart = (float)parameterSet.YAxisMin;
                                    limitYAxis_actual_rangeEnd = (float)parameterSet.YAxisMax;
                                    limitYAxis_actual_range = limitYAxis_actual_rangeEnd - limitYAxis_actual_rangeStart;
                                }

                                // for every pixel in x range
                                for (int plotXPixel = limitBorderRectLeft; plotXPixel <= limitBorderRectRight; plotXPixel++)
                                {
                                    if (TryGetYPixelFromXPixel(plotXPixel, limitBorderRectWidth, limitBorderRectLeft, limitXAxis_actual_range, limitXAxis_actual_rangeStart, resultSet.Coefficients, limitBorderRectHeight, limitBorderRectTop, limitYAxis_actual_range, limitYAxis_actual_rangeEnd, out int plotYPixel))
                                    {
                                        bestFitPixels.Add(new GraphicsPoint(plotXPixel, plotYPixel));
                                    }
                                }
                                resultSet.IsLocked = true;

                            }
                            else
                            {
                                // With no parent parameter set, the reference line gets an empty
                                // pixel list and stays unlocked, so it is tried again on the next
                                // update.
                                Logger.Error("No parent ParameterSet for for Reference Line ResultSet");
                            }
                        }
                        IBestFitLineRenderDetail bestFitLineRenderDetail = null;
                        // Reference lines are matched on parameter set only, unlike best-fit
                        // lines, which also match on display set.
                        if (TryGetReferenceLineRenderDetail(resultSet.BestFitLineParameterSetIdentifier, ref bestFitLineRenderDetail))
                        {
                            bestFitLineRenderDetail.Pixels = bestFitPixels;
                            bestFitLineRenderDetail.BestFitLineResultSet = resultSet;
                        }
                        else
                        {
                            bestFitLineRenderDetails.Add(new BestFitLineRenderDetail(resultSet, bestFitPixels));
                        }
                    }
                }
            }
        }

        private void RemoveRenderDetailsWithoutResultSets()
        {
            //Remove any best fit pixels that no longer have corresponding result sets
            for (int i = bestFitLineRenderDetails.Count - 1; i >= 0; i-- )
            {
                bool found = false;
                foreach (var resultSet in scatterplotDataSetController.BestFitLineResultSets)
                {
                    if (bestFitLineRenderDetails[i].BestFitLineResultSet.BestFitLineParameterSetIdentifier == resultSet.BestFitLineParameterSetIdentifier)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    bestFitLineRenderDetails.RemoveAt(i);
                }
            }
        }

        //Determine if each scatterplot in the view has both axes defined. If so,
        //then we can draw lines. Otherwise, we ought to remove them.
        private bool ShouldRender()
        {
            foreach (var scatterplotRenderDetail in displayModel.Scatterplots)
            {
                //The following conditions must be met for a best fit line to be drawn
                // - Field set must be defined - not strictly required - can have reference lines with only one or zero fields.
                // - Two parameters must have been selected for x and y plot, respectively - not strictly required - can have reference lines with one or zero fields.
                // - A sufficient number of points must be supplied to avoid overfitting
                // - One of the parameters supplied to the renderer corresponds to the one in the scatterplot - not strictly required - can have reference lines with one or zero fields.
                if (scatterplotRenderDetail != null && scatterplotRenderDetail.DisplaySet.ParameterControllers.Count >= 2
                     && scatterplotRenderDetail.DisplaySet.ParameterControllers[0] != null && scatterplotRenderDetail.DisplaySet.ParameterControllers[0].IsAvailable
                     && scatterplotRenderDetail.DisplaySet.ParameterControllers[1] != null && scatterplotRenderDetail.DisplaySet.ParameterControllers[1].IsAvailable)
                {
                    foreach (var bestFitLineResultSet in scatterplotDataSetController.BestFitLineResultSets)
                    {
                        if (scatterplotRenderDetail.DisplaySet.InstanceIdentifier == bestFitLineResultSet.DisplaySetIdentifier)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool TryGetBestFitLineRenderDetail(Guid bestFitLineParameterSetIdentifier, Guid bestFitLineDisplaySetIdentifier, ref IBestFitLineRenderDetail bestFitLineRenderDetail)
        {
            foreach (var renderDetail in bestFitLineRenderDetails)
            {
                IBestFitLineResultSet resultSet = renderDetail.BestFitLineResultSet;

                if (resultSet.BestFitLineParameterSetIdentifier == bestFitLineParameterSetIdentifier && resultSet.DisplaySetIdentifier == bestFitLineDisplaySetIdentifier)
                {
                    bestFitLineRenderDetail = renderDetail;
                    return true;
                }
            }
            return false;
        }

        private static bool TryGetPixelValueFromActualValue(double actual, float actualRangeEnd, float actualRange, int pixelRangeStart, int pixelRange, out int pixel)
        {
            //Want to find pixel value attained when y axis has "yactual" value. Pixel max is borderrectheight, pixel min is 0, 
            //yactual_rangeEnd is yaxisrangemax
            var yPixelPercentOfRange = (actualRangeEnd - actual) / actualRange;
            //Just in case best fit line is out of range. Should gracefully ignore if it is out of x range and out of y range
            if (yPixelPercentOfRange < 0 || yPixelPercentOfRange > 1)
            {
                pixel = 0;
                return false;
            }
                
            pixel = (int)(pixelRangeStart + (yPixelPercentOfRange * pixelRange));
            return true;
        }

        private bool TryGetReferenceLineRenderDetail(Guid bestFitLineParameterSetIdentifier, ref IBestFitLineRenderDetail bestFitLineRenderDetail)
        {
            foreach (var renderDetail in bestFitLineRenderDetails)
            {
                IBestFitLineResultSet resultSet = renderDetail.BestFitLineResultSet;

                if (resultSet.BestFitLineParameterSetIdentifier == bestFitLineParameterSetIdentifier)
                {
                    bestFitLineRenderDetail = renderDetail;
                    return true;
                }
            }
            return false;
        }

        private bool TryGetScatterplotRenderDetails(Guid displaySetIdentifier, ref IScatterplotRenderDetails scatterplotRenderDetails)
        {
            foreach (var detail in displayModel.Scatterplots)
            {
                if (detail.Identifier == displaySetIdentifier)
                {
                    scatterplotRenderDetails = detail;
                    return true;
                }
            }
            return false;
        }

        private bool TryGetYPixelFromXPixel(float xPixel, int xPixelRange, int xPixelStart, float xActualRange, float xActualStart, double[] xCoefficients, int yPixelRange, int yPixelStart, float yActualRange, float yActualEnd, out int yPixel)
        {
            float xActual = GetActualValueFromPixelValue(xPixel, xPixelStart, xPixelRange, xActualStart, xActualRange);
            // Evaluates c0 + c1·x + c2·x² + …; the caller must pass at least one coefficient.
            double y = xCoefficients[0];
            for (int coefficientIndex = 1; coefficientIndex < xCoefficients.Length; coefficientIndex++)
            {
                double coefficient = xCoefficients[coefficientIndex];
                // xActual is a float, so coefficients are applied to a value rounded to single
                // precision.
                y += coefficient * Math.Pow(xActual, coefficientIndex);
            }
            return TryGetPixelValueFromActualValue(y, yActualEnd, yActualRange, yPixelStart, yPixelRange, out yPixel);
        }

        private readonly IList<IBestFitLineRenderDetail> bestFitLineRenderDetails;

        private readonly IDisplayBorder border;
        private readonly IScatterplotDisplayModel displayModel;
        private readonly IScatterplotDataSetController scatterplotDataSetController;

        private bool canDrawBestFitLines = true;
        private bool canDrawFormulas = true;
    }
}
