/*
 * Builds and draws one vertical value axis for a trace parameter: baseline, ticks, tick labels and
 * an optional units label beside the trace area. The constructor copies ranges and units; Init
 * sets colour, side and fixedness and then calls Measure, which maps the display range to pixels,
 * picks a tick step and sizes the labels and extents. The owner may then adjust Side, Position,
 * Offset and Width before Draw places everything and registers a clickable area tagged with the
 * parameter guids. Equality covers only the ranges and the units label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using IParameter = ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces.IParameter;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.TextItems;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed partial class YScale : IEquatable<YScale>
    {
        /// <summary>
        /// Extra pixels per stacking position; Draw multiplies it by Position, and YScales adds it
        /// per position to the border width.
        /// </summary>
        public const int InterYScaleSpacingInPixels = 3;
        /// <summary>
        /// Tick length in pixels, drawn outward from the baseline, away from the trace area.
        /// </summary>
        private const int TickSize = 4;
        private const int AxisTextOffset = 1;

        private readonly double displayMaximum;
        private readonly double displayMinimum;
        private readonly GraphicsDoubleInterval displayRange;
        private readonly double distributionMaximum;
        private readonly double distributionMinimum;
        private readonly string formatString;
        private readonly string unitsLabel;
        private GraphicsInterval baseLine;
        private AtlasColor standardColour;
        private string[]? labels;
        private GraphicsSize[]? labelSizes;
        /// <summary>
        /// Pixel interval of the display range from the last Measure; once non-empty, it lets
        /// Measure return early when the range is unchanged.
        /// </summary>
        private GraphicsInterval pixelDisplayRange;
        private int unitsLabelWidth;
        private int unitsLabelY;
        private ParameterYScaleMode yScaleMode;

        public YScale(IParameter parameter)
        {
            IParameterTraceProperties parameterPropertyCache = parameter.Properties;
            displayMinimum = parameterPropertyCache.DisplayMinimum;
            displayMaximum = parameterPropertyCache.DisplayMaximum;
            distributionMinimum = parameterPropertyCache.DistributionMinimum;
            distributionMaximum = parameterPropertyCache.DistributionMaximum;
            formatString = parameterPropertyCache.FormatString;
            // An empty label when ShowUnits is off means no units label is ever measured or drawn.
            unitsLabel = parameterPropertyCache.ShowUnits ? parameterPropertyCache.Units : string.Empty;
            IsPrimary = parameterPropertyCache.IsPrimary;
            displayRange = new GraphicsDoubleInterval(displayMinimum, displayMaximum);
            // Starts with this parameter's instance id; YScales adds the ids of other parameters
            // that share this axis.
            ParametersGuids = new HashSet<Guid> { parameter.Properties.ParameterInstanceId };
        }

        /// <summary>
        /// Gets a value indicating whether the Y axis has a fixed side.
        /// </summary>
        public bool IsFixed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the Y axis is the primary one.
        /// </summary>
        public bool IsPrimary { get; }

        /// <summary>
        /// Gets or sets an offset from the border side to the Y axis line, in pixels.
        /// </summary>
        public int Offset { get; set; }

        public ISet<Guid> ParametersGuids { get; }

        /// <summary>
        /// Gets or sets the display position number.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets the Y axis's position on the screen.
        /// </summary>
        public YScaleSide Side { get; set; }

        /// <summary>
        /// Gets an array of positions, in pixels, of the ticks.
        /// </summary>
        public int[] TickYs { get; private set; }

        /// <summary>
        /// Gets the vertical extents.
        /// </summary>
        public GraphicsInterval VerticalExtents { get; private set; }

        /// <summary>
        /// Gets or sets the width, in pixels.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Determines whether the specified instance is equal to another specified instance.
        /// </summary>
        /// <param name="other">The other instance.</param>
        /// <returns>True if are equal, false if not.</returns>
        public bool Equals(YScale? other)
        {
            if (other == null)
            {
                return false;
            }

            // Format string, colour, primacy and side are left out, so parameters with the same
            // ranges and units compare equal, and YScales merges them onto one axis.
            return ExtendedMath.Is(this.displayMinimum, other.displayMinimum) &&
                ExtendedMath.Is(this.displayMaximum, other.displayMaximum) &&
                ExtendedMath.Is(this.distributionMinimum, other.distributionMinimum) &&
                ExtendedMath.Is(this.distributionMaximum, other.distributionMaximum) &&
                string.Equals(this.unitsLabel, other.unitsLabel);
        }

        /// <summary>
        /// Draws the Y axis.
        /// </summary>
        /// <param name="graphics">The object to draw into.</param>
        /// <param name="border">The border.</param>
        /// <param name="font">The font in which to draw the text.</param>
        /// <param name="textItemPool">Where to draw the text.</param>
        /// <param name="interactionItemPool">Where to draw the interaction rectangles.</param>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Inherited signature.")]
        public void Draw(
            IGraphics graphics,
            IBorderExtents border,
            IGraphicsFont font,
            TextItemPool textItemPool,
            InteractionItemPool interactionItemPool)
        {
            // Empty extents, as left by a reset in Measure or before any successful Measure, mean
            // there is nothing to draw.
            if (VerticalExtents.Size == 0)
            {
                return;
            }

            int offset = Position * InterYScaleSpacingInPixels;

            int lineStartX;
            int lineEndX;
            if (Side == YScaleSide.Left)
            {
                GraphicsRectangle areaCell = border.GetCell(BorderSide.Left, 0).Extents;
                // Left axes are laid out from the left cell's right edge, moving outward. Example:
                // cell right 120, Offset 40 and Position 1 give lineEndX 120 - 40 - 3 = 77, and
                // with Width 40 lineStartX is 37.
                lineEndX = areaCell.Right - Offset - offset;
                lineStartX = lineEndX - Width;
            }
            else
            {
                lineStartX = border.GetCell(BorderSide.Right, 0).Extents.Left + Offset + offset;
                lineEndX = lineStartX + Width;
            }

            // Baseline
            int x = Side == YScaleSide.Left ? lineEndX : lineStartX;
            // The baseline sits on the edge nearer the trace area, so ticks and labels extend
            // outward from it.
            graphics.Draw(x, baseLine.Start, x, baseLine.End, standardColour);

            // Ticks run TickSize pixels outward and text starts AxisTextOffset beyond them; on the
            // left side textStartX is therefore the right edge of the text.
            int tickEndX = Side == YScaleSide.Left ? x - TickSize : x + TickSize;
            int textStartX = Side == YScaleSide.Left ? tickEndX - AxisTextOffset : tickEndX + AxisTextOffset;

            // ticks
            for (int ii = 0; ii < TickYs.Length; ii++)
            {
                int y = TickYs[ii];
                graphics.Draw(x, y, tickEndX, y, standardColour);

                // Labels
                int textStartXLabel = Side == YScaleSide.Left ? textStartX - labelSizes![ii].Width : textStartX;
                // Each label is centred on its tick by half its measured height, and left-side
                // labels are right-aligned; labels and labelSizes are indexed in step with TickYs.
                int textStartYLabel = y - labelSizes![ii].Height / 2;
                textItemPool.AddItemToPool(textStartXLabel, textStartYLabel, labels![ii], standardColour, true);
            }

            // Units
            if (unitsLabelWidth > 0)
            {
                int textStartXLabel = Side == YScaleSide.Left ? textStartX - unitsLabelWidth : textStartX;
                textItemPool.AddItemToPool(textStartXLabel, unitsLabelY, unitsLabel, standardColour, true);
            }

            // Vertical offsets
            int maxVerticalEnd = VerticalExtents.End;
            // When the units label lies past the measured extents, the interaction area is
            // stretched over it, using the last tick label's height as its height.
            if (unitsLabelY > maxVerticalEnd)
            {
                maxVerticalEnd = unitsLabelY + labelSizes!.Last().Height;
            }

            // Y axis
            var yExtents = new GraphicsRectangle(lineStartX, VerticalExtents.Start, lineEndX, maxVerticalEnd);
            // The area spans the full axis width from lineStartX to lineEndX and carries the ids
            // of every parameter on this axis.
            interactionItemPool.AddItemToPool(
                yExtents,
                isClickable: true,
                isHoverable: true,
                InteractionItemType.ItemType.YAxis,
                ParametersGuids);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override bool Equals(object? other)
        {
            if (other is not YScale yScale)
            {
                return false;
            }

            return Equals(yScale);
        }

        public override int GetHashCode()
        {
            return displayMinimum.GetHashCode() ^ displayMaximum.GetHashCode() ^ distributionMinimum.GetHashCode() ^ distributionMaximum.GetHashCode() ^
                (unitsLabel ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Must run before Draw: it refreshes colour and mode from the parameter and resets Offset
        /// and Position so the owner can lay the axis out again, then measures.
        /// </summary>
        public bool Init(IGraphicsMeasurement measurement, IBorderExtents border, IGraphicsFont font, IParameter parameter)
        {
            IParameterTraceProperties parameterPropertyCache = parameter.Properties;
            standardColour = parameter.Colour;
            yScaleMode = parameterPropertyCache.YScaleMode;
            Offset = 0;
            Position = 0;

            switch (yScaleMode)
            {
                // Center puts the axis on the left but leaves it unfixed, so YScales may move it
                // to the right; Left and Right pin the side. Any other mode leaves Side and
                // IsFixed as they were.
                case ParameterYScaleMode.Center:
                    Side = YScaleSide.Left;
                    IsFixed = false;
                    break;
                case ParameterYScaleMode.Left:
                    Side = YScaleSide.Left;
                    IsFixed = true;
                    break;
                case ParameterYScaleMode.Right:
                    Side = YScaleSide.Right;
                    IsFixed = true;
                    break;
            }

            return Measure(measurement, border, font, parameter);
        }

        /// <summary>
        /// Returns false when no tick step is found or tick placement fails, and YScales then drops
        /// the axis.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Inherited signature.")]
        public bool Measure(IGraphicsMeasurement measurement, IBorderExtents border, IGraphicsFont font, IParameter parameter)
        {
            int bottomIndex = parameter.CalculateDisplayVerticalPixelIndex(displayMinimum);
            int topIndex = parameter.CalculateDisplayVerticalPixelIndex(displayMaximum);
            var newDisplayRangeBeforeMeasureText = new GraphicsInterval(bottomIndex, topIndex);

            if (pixelDisplayRange.Size != 0)
            {
                // Only the pixel range is compared, so an unchanged range keeps all earlier ticks,
                // labels and widths and returns true at once.
                if (pixelDisplayRange == newDisplayRangeBeforeMeasureText)
                {
                    return true;
                }

                // A changed range clears earlier results first, so a failure below leaves empty
                // extents, which Draw skips.
                VerticalExtents = GraphicsInterval.Empty;
                Width = 0;
                TickYs = null!;
                labels = null!;
                labelSizes = null;
                unitsLabelWidth = 0;
                unitsLabelY = 0;
            }

            pixelDisplayRange = newDisplayRangeBeforeMeasureText;

            // Work out an appropriate y interval to use
            int tickCount = CalculateTickCountAndStep(font, out double step);
            // Zero ticks come from a zero step, for example a zero display range with no pixel
            // range to divide.
            if (tickCount == 0)
            {
                return false;
            }

            GraphicsInterval allowedVerticalExtent = border.TraceArea.VerticalSide;
            // Extreme starting values, passed by reference so the tick calculation can report the
            // smallest and largest tick Y.
            int minTickY = int.MaxValue, maxTickY = int.MinValue;
            if (!CalculateTicksYPositionAndLabelString(parameter, tickCount, step, allowedVerticalExtent, ref minTickY, ref maxTickY))
            {
                return false;
            }

            // Order matters: the baseline uses the tick span before the units label extends
            // maxTickY, MeasureLabels needs the units width, and the vertical extents use the
            // extended maxTickY.
            CalculateTicksBaseline(allowedVerticalExtent, minTickY, maxTickY);
            MeasureAndPositionUnitsLabel(measurement, font, border.DisplayArea.VerticalSide, ref maxTickY);
            MeasureLabels(measurement, font);

            CalculateVerticalExtents(font, allowedVerticalExtent, minTickY, maxTickY);
            return true;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(YScale left, YScale right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(YScale left, YScale right)
        {
            if (ReferenceEquals(left, right))
            {
                return false;
            }

            if (left is null)
            {
                return true;
            }

            return !left.Equals(right);
        }

        private int CalculateTickCountAndStep(IGraphicsFont font, out double step)
        {
            // The font height serves as pixels per tick. Example: display range 100, pixel range
            // 200 and a 16-pixel font give step 10, and (int)(100 / 10 + 0.5) + 1 = 11 ticks,
            // counting both ends.
            double displayRangeSize = displayRange.Size;
            int pixelRangeSize = pixelDisplayRange.Size;
            int pixelsPerTick = font.PixelHeight;
            step = ComputeInterval(displayRangeSize, pixelRangeSize, pixelsPerTick);

            if (ExtendedMath.Is(step, 0d))
            {
                return 0;
            }

            return (int)((displayRangeSize / step) + 0.5) + 1;
        }

        /// <summary>
        /// The baseline starts at the area edge when the pixel range begins before it, and
        /// otherwise at the first tick clamped into the area; the end is handled the same way. The
        /// parameters are copies, so the caller's values stay unchanged.
        /// </summary>
        private void CalculateTicksBaseline(GraphicsInterval allowedVerticalExtent, int minTickY, int maxTickY)
        {
            // We want to make sure the ticks don't exceed the border, first we check the start
            if (pixelDisplayRange.Start < allowedVerticalExtent.Start)
            {
                minTickY = allowedVerticalExtent.Start;
            }
            else
            {
                minTickY = allowedVerticalExtent.Clamp(minTickY);
            }

            // Now the end
            if (pixelDisplayRange.End > allowedVerticalExtent.End)
            {
                maxTickY = allowedVerticalExtent.End;
            }
            else
            {
                maxTickY = allowedVerticalExtent.Clamp(maxTickY);
            }

            baseLine = new GraphicsInterval(minTickY, maxTickY);
        }

        private void CalculateVerticalExtents(IGraphicsFont font, GraphicsInterval allowedVerticalExtent, int minTickY, int maxTickY)
        {
            // Half a font height is added on each side to cover labels centred on the end ticks,
            // then the result is clamped. Example: ticks 20..294 with a 14-pixel font give
            // 13..301, which becomes 13..300 in a 10..300 area.
            minTickY -= font.PixelHeight / 2;
            maxTickY += font.PixelHeight / 2;
            VerticalExtents = new GraphicsInterval(allowedVerticalExtent.Clamp(minTickY), allowedVerticalExtent.Clamp(maxTickY));
        }

        /// <summary>
        /// Turns the value covered by one division into a step of 1, 2, 2.5, 5 or 10 times a power
        /// of ten.
        /// </summary>
        private static double ComputeInterval(double range, int pixelRange, int divisionRange)
        {
            // With no pixels or no division size, the whole range becomes one step.
            if (pixelRange == 0 || divisionRange == 0)
            {
                return range;
            }

            // Example: range 100 over 200 pixels at 16 pixels per division gives interval 8,
            // exponent 0, pow 1 and mult 8, which maps to 10, so the step is 10.
            double interval = range / ((double)pixelRange / divisionRange);
            int exponent = (int)Math.Floor(Math.Log10(interval));
            double pow = Math.Pow(10, exponent);
            double mult = Math.Floor(interval / pow);

            // mult is the leading digit: below 1 becomes 1, 1 becomes 2, 2 becomes 2.5, 3 and 4
            // become 5, and 5 to 9 become 10.
            if (mult < 1)
            {
                mult = 1;
            }
            else if (mult < 2)
            {
                mult = 2;
            }
            else if (mult < 2.5)
            {
                mult = 2.5;
            }
            else if (mult < 5)
            {
                mult = 5;
            }
            else
            {
                mult = 10;
            }

            return pow * mult;
        }

        private void MeasureAndPositionUnitsLabel(IGraphicsMeasurement measurement, IGraphicsFont font, GraphicsInterval allowedVerticalExtent, ref int maxTickY)
        {
            // No units label is placed when units are hidden or when the display range runs past
            // the allowed end.
            if (string.IsNullOrEmpty(unitsLabel))
            {
                return;
            }

            if (pixelDisplayRange.End > allowedVerticalExtent.End)
            {
                return;
            }

            // If there is enough space add the units label
            int offsets = maxTickY + font.PixelHeight / 2;
            int unitsLabelHeight = 0;
            // The label goes half a font height past the last tick only if that point lies in the
            // display area; maxTickY then grows by another half height. Example: maxTickY 280 with
            // a 14-pixel font gives unitsLabelY 287 and maxTickY 294.
            if (allowedVerticalExtent.Contains(offsets))
            {
                unitsLabelY = offsets;
                maxTickY = offsets + font.PixelHeight / 2;
                measurement.MeasureText(unitsLabel, font, out unitsLabelWidth, out unitsLabelHeight);
            }
        }

        private void MeasureLabels(IGraphicsMeasurement measurement, IGraphicsFont font)
        {
            // labels must already be filled by the tick calculation; their sizes are measured in
            // one batch into a matching array.
            labelSizes = new GraphicsSize[labels!.Length];
            measurement.Measure(labels, font, labelSizes);

            int labelMaxWidth = unitsLabelWidth;
            foreach (GraphicsSize labelSize in labelSizes)
            {
                labelMaxWidth = Math.Max(labelMaxWidth, labelSize.Width);
            }

            // Example: labels 20 and 28 wide with a units label 35 wide give Width 4 + 1 + 35 =
            // 40.
            Width = TickSize + AxisTextOffset + labelMaxWidth;
        }
    }
}
