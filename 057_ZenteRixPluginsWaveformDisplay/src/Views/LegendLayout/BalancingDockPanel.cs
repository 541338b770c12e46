using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// A class inheriting from DockPanel that attempts to equally divide its space between 
    /// the docked and centered panel under the following circumstances:
    /// 
    /// The panel must have exactly 2 children.  If not, act like a normal DockPanel.
    /// The first child (which MUST implement FrameworkElement) is called the Moving Child.
    /// The second child is called the Static Child, and can be any element.
    /// If the Moving Child is docked Left, AND both children are visible, then 
    /// calculate columns of equal width and measure the heights of children using that width.  
    /// Pick the Column Width that minimizes the height for both children.
    /// Once a width is chosen for the Moving Child, place the DockPanel offset by that amount 
    /// and have the Static Child dock in the remaining area.
    /// If the Moving Child is docked Right and both children are visible, attempt an 
    /// equivalent process for the Right Panel.
    /// </summary>
    public class BalancingDockPanel : DockPanel
    {
        /// <summary>
        /// Width of the line drawn between the two children.
        /// </summary>
        private const double ColumnSeparatorLineThickness = 2; // dips
        /// <summary>
        /// A child this narrow or narrower counts as hidden, so no separator is drawn beside it.
        /// </summary>
        private const int ChildShowSizeThreshold = 5; // dips
        /// <summary>
        /// The width is tried in tenths: 10%, 20% up to 90% of the available width.
        /// </summary>
        private const int NumberOfSplits = 10;

        public BalancingDockPanel()
        {
            LastChildFill = true;
        }

        private bool BothChildrenAreVisible
        {
            get
            {
                return MovingChild.IsVisible &&
                   MovingChild.DesiredSize.Width > ChildShowSizeThreshold &&
                   StaticChild.IsVisible &&
                   StaticChild.DesiredSize.Width > ChildShowSizeThreshold;
            }
        }

        private UIElement MovingChild
        {
            get { return InternalChildren[(int)ChildrenIndexes.MovingChildIndex]; }
        }

        private UIElement StaticChild
        {
            get { return InternalChildren[(int)ChildrenIndexes.StaticChildIndex]; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Balancing only applies with exactly two children; any other count gives plain
            // DockPanel behaviour.
            if (InternalChildren.Count != Enum.GetValues(typeof(ChildrenIndexes)).Length)
            {
                return base.MeasureOverride(constraint);
            }

            // The separator position depends on the measured sizes, so a redraw is requested on
            // every measure.
            InvalidateVisual(); // mark this as needing to re-render in case the panel size changed

            var movingChild = MovingChild;
            var dock = GetDock(movingChild);
            if ((dock != Dock.Left && dock != Dock.Right) || !movingChild.IsVisible || !StaticChild.IsVisible)
            {
                return base.MeasureOverride(constraint);
            }

            // The returned width always takes the full constraint; only the height is balanced.
            var maxHeight = GetMinimalDesiredHeight(constraint, movingChild);
            return new Size(constraint.Width, maxHeight);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            DrawSeparator(dc);
        }

        private void DrawSeparator(DrawingContext dc)
        {
            if (InternalChildren.Count < Enum.GetValues(typeof(ChildrenIndexes)).Length || !BothChildrenAreVisible)
            {
                return;
            }

            // Left dock draws the line at the moving child's right edge; right dock uses the
            // static child's width, where the moving child starts.
            var separatorPen = new Pen(new SolidColorBrush(Colors.Black), ColumnSeparatorLineThickness);
            var dock = GetDock(MovingChild);
            switch (dock)
            {
                case Dock.Left:
                    dc.DrawLine(separatorPen, new Point(MovingChild.RenderSize.Width, 0),
                        new Point(MovingChild.RenderSize.Width, RenderSize.Height));
                    break;
                case Dock.Right:
                    dc.DrawLine(separatorPen, new Point(StaticChild.RenderSize.Width, 0),
                        new Point(StaticChild.RenderSize.Width, RenderSize.Height));
                    break;
                case Dock.Top:
                    dc.DrawLine(separatorPen, new Point(0, MovingChild.RenderSize.Height),
                        new Point(RenderSize.Width, MovingChild.RenderSize.Height));
                    break;
                case Dock.Bottom:
                    dc.DrawLine(separatorPen, new Point(0, StaticChild.RenderSize.Height),
                        new Point(RenderSize.Width, StaticChild.RenderSize.Height));
                    break;
            }
        }

        /// <summary>
        /// Tries each width split and keeps the one with the lowest taller-child height. A split
        /// counts only if the moving child asked for less than it was given. With 500 wide, the
        /// candidates are 50, 100 up to 450.
        /// </summary>
        private double GetMinimalDesiredHeight(Size constraint, UIElement movingChild)
        {
            var staticChild = StaticChild;
            double minimumMaxHeight = Double.MaxValue;

            double delta = constraint.Width / NumberOfSplits;

            double movingChildWidth = 0;
            // If no split qualifies, the moving child gets the full width.
            double optimalChildWidth = constraint.Width;
            for (int i = 0; i < NumberOfSplits - 1; ++i)
            {
                movingChildWidth += delta;
                double maxHeight = MeasureChildren(movingChildWidth, movingChild, staticChild, constraint);
                if (movingChild.DesiredSize.Width < movingChildWidth && maxHeight < minimumMaxHeight)
                {
                    // This is the optimal width if the child doesn't need the requested width.
                    minimumMaxHeight = maxHeight;
                    optimalChildWidth = movingChildWidth;
                }
            }

            // The final measure leaves both children's DesiredSize at the chosen split, ready for
            // arrange.
            return MeasureChildren(optimalChildWidth, movingChild, staticChild, constraint);
        }

        private static double MeasureChildren(double movingChildWidth, UIElement movingChild, UIElement staticChild, Size constraint)
        {
            var movingChildSize = new Size(movingChildWidth, constraint.Height);
            movingChild.Measure(movingChildSize);
            // The static child gets what the moving child actually wants, not the width it was
            // offered.
            var staticChildWidth = constraint.Width - movingChild.DesiredSize.Width;
            var staticChildSize = new Size(staticChildWidth, constraint.Height);
            staticChild.Measure(staticChildSize);
            return Math.Max(movingChild.DesiredSize.Height, staticChild.DesiredSize.Height);
        }

        private enum ChildrenIndexes
        {
            MovingChildIndex = 0,
            StaticChildIndex = 1,
        }
    }
}
