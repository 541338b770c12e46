using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// Must be used with ParameterItemsControl as its items control. This class aligns
    /// columns of different heights in column-major order.
    /// </summary>
    public class ParameterItemsPanel : StackPanel
    {
        /// <summary>
        /// The object that gets data about maximum column widths across multiple
        /// instantiations of this class.
        /// </summary>
        /// <remarks>This value must be set in the XAML.</remarks>
        public static readonly DependencyProperty ColumnWidthProviderProperty =
            DependencyProperty.Register(
                nameof(ColumnWidthProvider),
                typeof(ColumnWidthProvider),
                typeof(ParameterItemsPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// The column number to which this element belongs.
        /// </summary>
        /// <remarks>Must be set in the XAML on each TextBlock child.</remarks>
        public static readonly DependencyProperty ColumnNumberProperty =
            DependencyProperty.RegisterAttached(
                "ColumnNumber",
                typeof(int),
                typeof(ParameterItemsPanel),
                new PropertyMetadata(0));

        public ParameterItemsPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        public ColumnWidthProvider ColumnWidthProvider
        {
            get => (ColumnWidthProvider)GetValue(ColumnWidthProviderProperty);
            set => SetValue(ColumnWidthProviderProperty, value);
        }

        public static int GetColumnNumber(DependencyObject element)
        {
            return (int)element.GetValue(ColumnNumberProperty);
        }

        public static void SetColumnNumber(DependencyObject element, int value)
        {
            element.SetValue(ColumnNumberProperty, value);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            UIElementCollection children = InternalChildren;
            double maxHeight = 0;
            for (int childIndex = 0; childIndex < children.Count; childIndex++)
            {
                UIElement child = children[childIndex];
                int column = GetColumnNumber(child);

                // Column 0 is the Headers, so they get arranged normally. All other columns
                // need to be set to a specific width in order to align.
                if (column != 0)
                {
                    // The x position is the sum of the widths of columns 0 to column-1. With
                    // widths 40 and 60 for columns 1 and 2, column 3 starts at 100.
                    double width = ColumnWidthProvider.GetWidth(column);

                    double totalWidthsBeforeChild = 0;
                    for (int i = 0; i < column; i++)
                    {
                        totalWidthsBeforeChild += ColumnWidthProvider.GetWidth(i);
                    }

                    if (child.DesiredSize.Height > maxHeight)
                    {
                        maxHeight = child.DesiredSize.Height;
                    }

                    child.Arrange(new Rect(totalWidthsBeforeChild, 0, width, child.DesiredSize.Height));
                }
                else
                {
                    child.Arrange(new Rect(0, 0, child.DesiredSize.Width, child.DesiredSize.Height));
                }
            }
            return arrangeSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double maxHeight = 0;
            double totalWidth = 0;


            // Reset then re-request widths. Panels sharing one provider each reset it during their
            // own measure, so widths reflect the panels measured since the last reset.
            ColumnWidthProvider.Reset();


            UIElementCollection children = InternalChildren;
            for (int childIndex = 0; childIndex < children.Count; childIndex++)
            {
                UIElement child = children[childIndex];

                // What size would the child LIKE to be? Don't constrain the child.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // Need to keep track of the the widest child in this column.
                int column = GetColumnNumber(child);
                ColumnWidthProvider.SetRequestedWidth(column, child.DesiredSize.Width);
                totalWidth += child.DesiredSize.Width;

                if (child.DesiredSize.Height > maxHeight)
                {
                    maxHeight = child.DesiredSize.Height;
                }
            }

            // The width is the sum of this row's own children, not of the aligned column widths.
            return new Size(totalWidth, maxHeight);
        }
    }
}
