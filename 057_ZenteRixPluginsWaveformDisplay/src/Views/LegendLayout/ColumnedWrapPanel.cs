/*
 * Lays children out top to bottom in columns that wrap left to right, keeping a fixed strip at the
 * top where header text is drawn and optionally drawing vertical lines between columns. Measuring
 * picks the largest column count at which the widest child fits the width, then searches for a
 * panel height at which every child fits in that many columns. Arranging replays the wrap at the
 * final height. While placing each column, it collects header labels from tagged TextBlocks inside
 * the children and records separator positions. Both collections are rebuilt on every arrange and
 * only drawn in OnRender, so rendering depends on a preceding arrange.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Platform.Presentation.Wpf.Extensions;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Views.Converters;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// Behaves like a WrapPanel, but take specific actions to ensure the children have the same height in each column.
    /// </summary>
    internal class ColumnedWrapPanel : Panel
    {
        /// <summary>
        /// Height of the header strip at the top of the panel. Measure adds it to the reported
        /// height and arrange subtracts it from the room left for children.
        /// </summary>
        private const double HeaderHeight = 15; // Estimated from the screenshots in the design.
        private const double FontSize = 11; // Estimated from the screenshots in the design.
        private const double ColumnSeparatorLineThickness = 1; // dips
        /// <summary>
        /// Extra width allowed when counting columns, so a width up to 10 dips short of a whole
        /// multiple still gets that column: a width of 390 with a widest child of 100 gives (390 +
        /// 10) / 100 = 4 columns instead of 3.
        /// </summary>
        private const int CutoffAllowance = 10;

        // Because of the use of heights, I can't accurately estimate the perfect height, which results in constant
        // incrementing of "too low", then "too high", then "too low" etc. To avoid this, the height is incremented
        // by this amount.
        private const int HeightAdjustmentStep = 5;
        /// <summary>
        /// Caps the height search in AdjustPanelHeight. The loop tests after each step, so up to 21
        /// steps of 5 dips are possible and the estimate can rise by at most 105 dips.
        /// </summary>
        private const int MaximumNumberOfAdjustments = 20;

        /// <summary>
        /// Read once in the constructor and passed to every FormattedText built for a header.
        /// </summary>
        private readonly double pixelsPerDip;

        // Left, Top of each column.
        private readonly LinkedList<(Point Top, Point Bottom)> columnSeparators = new LinkedList<(Point Top, Point Bottom)>();
        private readonly Brush fontBrush = Brushes.Black;
        /// <summary>
        /// Header labels keyed by their text plus the x of the label's right edge. The same label
        /// at the same x in several rows of a column collapses into one entry, while the same label
        /// in another column stays separate.
        /// </summary>
        private readonly Dictionary<string, HeaderItem> headers = new Dictionary<string, HeaderItem>();
        /// <summary>
        /// TextBlocks whose SizeChanged is already hooked, so repeated arranges never subscribe
        /// twice and RemoveSubscriptions can detach them all.
        /// </summary>
        private readonly ISet<TextBlock> textBlocksWithSubscriptions = new HashSet<TextBlock>();
        private readonly Typeface typeface = new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        public ColumnedWrapPanel()
        {
            var dpiScale = VisualTreeHelper.GetDpi(this);
            pixelsPerDip = dpiScale.PixelsPerDip;

            // Passes RemoveSubscriptions to the IsDisposable extension so the SizeChanged handlers
            // added during arrange can be detached.
            this.IsDisposable(RemoveSubscriptions);
        }

        /// <summary>
        /// When false, arrange records no separator points and OnRender draws no lines.
        /// </summary>
        public bool ShowColumnSeparators { get; set; }

        /// <summary>
        /// The view model that StatisticToVisibilityConverter consults for headers marked
        /// ControlledByViewModel. Arrange passes it along even when it is null.
        /// </summary>
        public WaveformDisplayViewModel WaveformDisplayViewModel
        {
            get => (WaveformDisplayViewModel)GetValue(WaveformDisplayViewModelProperty);
            set => SetValue(WaveformDisplayViewModelProperty, value);
        }

        /// <summary>
        /// Set on TextBlocks inside the children to decide whether their Tag text becomes a column
        /// header; the default defers to the view model. A change triggers a remeasure only when
        /// the element's visual parent is this panel.
        /// </summary>
        public static readonly DependencyProperty ShowInColumnHeaderProperty =
            DependencyProperty.RegisterAttached("ShowInColumnHeader", typeof(ShowInColumnHeader), typeof(ColumnedWrapPanel),
                new FrameworkPropertyMetadata(ShowInColumnHeader.ControlledByViewModel, ColumnedWrapPanelChanged));

        public static readonly DependencyProperty WaveformDisplayViewModelProperty =
            DependencyProperty.Register(nameof(WaveformDisplayViewModel), typeof(WaveformDisplayViewModel), typeof(ColumnedWrapPanel),
                new PropertyMetadata(null));

        [AttachedPropertyBrowsableForChildren]
        public static ShowInColumnHeader GetShowInColumnHeader(UIElement element)
        {
            // Throws ArgumentNullException for a null element.
            return element?.GetValue(ShowInColumnHeaderProperty) as ShowInColumnHeader? ??
                   throw new ArgumentNullException(nameof(element));
        }

        public static void SetShowInColumnHeader(UIElement element, ShowInColumnHeader showInColumnHeader)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(ShowInColumnHeaderProperty, showInColumnHeader);
        }

        /// <summary>
        /// Fills columns greedily: a child joins the current column while the column's height plus
        /// its own stays within the height below the header strip. With bounds 200 high (185
        /// usable) and children 100, 80 and 50 high, the sums 100 and 180 fit but 230 does not. The
        /// first two children form column one, and the third starts column two at x equal to column
        /// one's width.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            int firstChildInColumn = 0;
            // Column positions depend on the final size, so both collections are rebuilt from
            // scratch on every arrange.
            columnSeparators.Clear();
            headers.Clear();

            var currentColumnSize = new Size();
            double x = 0;
            UIElementCollection childCollection = InternalChildren;
            for (int childIndex = 0; childIndex < childCollection.Count; childIndex++)
            {
                var childSize = childCollection[childIndex].DesiredSize;

                // The child that overflows starts a new column. A child taller than the whole
                // panel gets a column to itself, and the next column starts after it.
                if (currentColumnSize.Height + childSize.Height > arrangeBounds.Height - HeaderHeight)
                {
                    // Closes the column from firstChildInColumn up to, but not including, the
                    // overflowing child. An empty range, as when the first child alone overflows,
                    // arranges nothing.
                    ArrangeColumn(x, currentColumnSize.Width, firstChildInColumn, childIndex);
                    x += currentColumnSize.Width;
                    currentColumnSize = childSize;
                    firstChildInColumn = childIndex;
                    if (childSize.Height > arrangeBounds.Height - HeaderHeight)
                    {
                        ArrangeColumn(x, childSize.Width, childIndex, childIndex + 1);
                        x += childSize.Width;
                        currentColumnSize = new Size();
                        firstChildInColumn = childIndex + 1;
                    }
                }
                else
                {
                    currentColumnSize.Height += childSize.Height;
                    // The column is as wide as its widest child, and every child in it is later
                    // arranged to that width.
                    currentColumnSize.Width = Math.Max(childSize.Width, currentColumnSize.Width);
                }
            }
            // Arranges the final column that never overflowed. It is skipped when an oversized
            // last child has already closed its own column.
            if (firstChildInColumn < childCollection.Count)
            {
                ArrangeColumn(x, currentColumnSize.Width, firstChildInColumn, childCollection.Count);
            }
            // Headers and separators were just collected again, so the visual must be redrawn for
            // OnRender to show them.
            InvalidateVisual();
            return arrangeBounds;
        }

        /// <summary>
        /// Measures every child against the full constraint, then sizes the panel for the column
        /// count found below. With a total child height of 500, 4 columns and a tallest child of
        /// 60, the estimate is ceil(500 / 4) = 125, which AdjustPanelHeight then raises until the
        /// children wrap into 4 columns.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (InternalChildren.Count == 0)
            {
                return new Size(0, 0);
            }
            var (widestChildWidth, highestChildHeight, totalHeight) = GatherChildrenSizeStatistics(constraint);

            // A widest width or tallest height of zero, as when every child measures zero high,
            // leaves nothing to show and would make the column division below divide by zero.
            if (NoDisplayableChildrenFound(widestChildWidth, highestChildHeight))
            {
                return new Size(0, 0);
            }

            // The reported width is this count times the widest child, so it can exceed the
            // constraint by up to the allowance: 4 × 100 = 400 for a width of 390.
            var numColumnsMax = (int)((constraint.Width + CutoffAllowance) / widestChildWidth);

            // The widest child is wider than the constraint plus the allowance, so all children
            // are reported as one stacked column at the full width.
            if (numColumnsMax == 0)
            {
                return new Size(constraint.Width, totalHeight + HeaderHeight);
            }

            // Average column height rounded up, but never less than the tallest child, which must
            // fit into a column by itself.
            var estimatedPanelHeight = Math.Max(Math.Ceiling(totalHeight / numColumnsMax), highestChildHeight);

            // The estimated height could still be too small at this point. Take a couple of adjustment steps to normalize.
            var adjustedPanelHeight = AdjustPanelHeight(estimatedPanelHeight, constraint, numColumnsMax);

            // Use the maximum number of columns possible without wrapping
            return new Size(numColumnsMax * widestChildWidth, adjustedPanelHeight + HeaderHeight);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            DrawHeaders(dc);
            DrawColumnSeparators(dc);
        }

        /// <summary>
        /// Repeats MakePanelHeightAdjustment until a pass leaves the height unchanged (the children
        /// fit), the height reaches the constraint height, or the step cap is passed. The last
        /// estimate is returned even if the children still do not fit.
        /// </summary>
        private double AdjustPanelHeight(double panelHeightEstimate, Size constraint, int numColumns)
        {
            double lastHeightEstimate;
            int adjustmentCount = 0;

            do
            {
                lastHeightEstimate = panelHeightEstimate;

                panelHeightEstimate = MakePanelHeightAdjustment(panelHeightEstimate, numColumns);
                adjustmentCount++;

                // In the absence of a better algorithm for estimating the correct height, we
                // allow the height to increase in non-integral jumps. As a result, we need to make
                // sure we don't spend too much time looking for the perfect height and allow a bit
                // of wiggle room.
            } while (
                Math.Abs(panelHeightEstimate - lastHeightEstimate) > Double.Epsilon &&
                panelHeightEstimate < constraint.Height &&
                adjustmentCount <= MaximumNumberOfAdjustments);

            return panelHeightEstimate;
        }

        /// <summary>
        /// Raised when an untagged TextBlock changes size. InvalidateVisual queues a new arrange
        /// and render pass, so header positions are collected again from the new layout.
        /// </summary>
        private void ApplyNonParameterValueColumnWidthChange(object sender, SizeChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Stacks children start to end (exclusive) from the bottom of the header strip, each
        /// stretched to the column width at its own desired height. It then scans their TextBlocks
        /// for header labels.
        /// </summary>
        private void ArrangeColumn(double x, double columnWidth, int start, int end)
        {
            double currentY = HeaderHeight;
            UIElementCollection childCollection = InternalChildren;
            for (int childIndex = start; childIndex < end; childIndex++)
            {
                var child = childCollection[childIndex];
                child.Arrange(new Rect(x, currentY, columnWidth, child.DesiredSize.Height));

                currentY += child.DesiredSize.Height;

                // Because the tags can sometimes not be included, and we also need the locations for columns other
                // than the predefined StatisticTypes, we need to do some extra checks here.
                foreach (var textBlock in child.FindChildren<TextBlock>())
                {
                    var text = textBlock.Tag as string;
                    if (String.IsNullOrEmpty(text))
                    {
                        SubscribeApplyNonParameterValueColumnWidthChange(textBlock);
                        continue;
                    }

                    // Never suppresses the header. ControlledByViewModel shows it only when the
                    // converter reports Visible for the tag text, and any other value adds it
                    // unconditionally.
                    var showInColumnHeader = GetShowInColumnHeader(textBlock);
                    if (showInColumnHeader == ShowInColumnHeader.Never)
                    {
                        continue;
                    }

                    var visibility =
                        StatisticToVisibilityConverter.GetVisibility(text, WaveformDisplayViewModel);
                    if (showInColumnHeader == ShowInColumnHeader.ControlledByViewModel &&
                        visibility != Visibility.Visible)
                    {
                        continue;
                    }

                    // The TextBlock's top-right corner in panel coordinates. The header is drawn
                    // at that x in the top strip, right-aligned so it ends above the TextBlock's
                    // right edge.
                    var upperRight =
                        textBlock.TranslatePoint(new Point(textBlock.RenderSize.Width, 0), this);
                    var key = text + upperRight.X;

                    var headerMarker = new HeaderItem
                    {
                        Location = new Point(upperRight.X, 0),
                        Text = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                typeface, FontSize, fontBrush, pixelsPerDip)
                            { TextAlignment = TextAlignment.Right }
                    };
                    // Uses the indexer, so a repeated key from a later row replaces the earlier
                    // entry instead of throwing.
                    headers[key] = headerMarker;
                }
            }

            if (ShowColumnSeparators)
            {
                // Records the column's left edge, from below the header strip down to the bottom
                // of the column's last child.
                columnSeparators.AddLast((new Point(x, HeaderHeight), new Point(x, currentY)));
            }
        }

        private static bool ChildIsVisible(UIElement child)
        {
            // Collapsed or empty children measure zero high and are left out of the width and
            // height statistics.
            return child.DesiredSize.Height > 0;
        }

        private static void ColumnedWrapPanelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a direct visual child of a ColumnedWrapPanel triggers a remeasure. Elements
            // nested deeper, or not yet in a visual tree, are ignored.
            if (d is not UIElement element  || VisualTreeHelper.GetParent(element) is not ColumnedWrapPanel panel)
            {
                return;
            }

            panel.InvalidateMeasure();
        }

        private void DrawColumnSeparators(DrawingContext dc)
        {
            if (!ShowColumnSeparators)
            {
                return;
            }

            var separatorPen = new Pen(new SolidColorBrush(Colors.Black), ColumnSeparatorLineThickness);

            // The first recorded separator lies on the first column's left edge, so it is skipped
            // and lines appear only between columns.
            foreach (var (start, end) in columnSeparators.Skip(1))
            {
                dc.DrawLine(separatorPen, start, end);
            }
        }

        // Helpful discussion on this topic: http://msdn.microsoft.com/en-us/library/ek802h6a.aspx
        private void DrawHeaders(DrawingContext dc)
        {
            foreach (var headerInformation in headers.Values)
            {
                dc.DrawText(headerInformation.Text, headerInformation.Location);
            }
        }

        /// <summary>
        /// Measures each child against the full constraint. The widest width and tallest height
        /// come only from children with nonzero height, while the total height sums all children.
        /// </summary>
        private (double WidestChildWidth, double HighestChildHeight, double TotalHeight) GatherChildrenSizeStatistics(Size constraint)
        {
            double widestChildWidth = 0, highestChildHeight = constraint.Height, totalHeight = 0, tallestChildHeight = 0;

            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(constraint);
                if (ChildIsVisible(child))
                {
                    if (child.DesiredSize.Width > widestChildWidth)
                    {
                        widestChildWidth = child.DesiredSize.Width;
                    }

                    if (child.DesiredSize.Height < highestChildHeight)
                    {
                        highestChildHeight = child.DesiredSize.Height;
                    }

                    if (tallestChildHeight < child.DesiredSize.Height)
                    {
                        tallestChildHeight = child.DesiredSize.Height;
                    }
                }

                totalHeight += child.DesiredSize.Height;
            }

            return (widestChildWidth, tallestChildHeight, totalHeight);
        }

        /// <summary>
        /// Replays the arrange wrap at the given height: whenever the running sum exceeds it, a
        /// column closes and the overflowing child starts the next. If a child still needs a column
        /// after numColumns have closed, the height grows by one step; otherwise it is returned
        /// unchanged. Ten children 60 high at height 125 fit two per column and need a fifth
        /// column, so 130 is returned.
        /// </summary>
        private double MakePanelHeightAdjustment(double height, int numColumns)
        {
            double heightSoFar = 0, columnCount = 0;
            int childIndex;
            for (childIndex = 0; childIndex < InternalChildren.Count; childIndex++)
            {
                UIElement child = InternalChildren[childIndex];
                heightSoFar += child.DesiredSize.Height;
                if (heightSoFar > height)
                {
                    columnCount++;
                    if (columnCount >= numColumns)
                    {
                        break;
                    }

                    heightSoFar = child.DesiredSize.Height;
                }
            }
            if (childIndex >= InternalChildren.Count)
            {
                return height;
            }
            return height + HeightAdjustmentStep;
        }

        private static bool NoDisplayableChildrenFound(double widestChildWidth, double highestChildHeight)
        {
            return Math.Abs(widestChildWidth) < Double.Epsilon || Math.Abs(highestChildHeight) < Double.Epsilon;
        }

        /// <summary>
        /// Detaches every SizeChanged handler recorded in the set, then empties it.
        /// </summary>
        private void RemoveSubscriptions()
        {
            foreach (var textBlock in textBlocksWithSubscriptions)
            {
                textBlock.SizeChanged -= ApplyNonParameterValueColumnWidthChange;
            }
            textBlocksWithSubscriptions.Clear();
        }

        private void SubscribeApplyNonParameterValueColumnWidthChange(TextBlock textBlock)
        {
            if (textBlocksWithSubscriptions.Contains(textBlock))
            {
                return;
            }

            textBlock.SizeChanged += ApplyNonParameterValueColumnWidthChange;
            textBlocksWithSubscriptions.Add(textBlock);
        }

        /// <summary>
        /// One header label: its formatted text and the point at the top of the panel where its
        /// right edge sits.
        /// </summary>
        private class HeaderItem
        {
            public Point Location { get; set; }
            public FormattedText Text { get; set; }
        }
    }
}
