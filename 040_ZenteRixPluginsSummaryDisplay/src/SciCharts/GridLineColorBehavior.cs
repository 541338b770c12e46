/*
 * An attached property that, when set on a SciChart numeric axis, replaces the axis's major grid
 * line style with one that strokes lines in the chosen color at half opacity. Elements that are
 * not numeric axes keep the value but see no visual change.
 */
namespace ZenteRix.Plugins.SummaryDisplay.SciCharts
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using SciChart.Charting.Visuals.Axes;

    internal class GridLineColorBehavior
    {
        /// <summary>
        /// The registered name "GridLineColor" matches the GetGridLineColor and SetGridLineColor
        /// accessors, which is what lets XAML set it as an attached property; every change runs
        /// OnGridLineColorChanged.
        /// </summary>
        public static readonly DependencyProperty GridLineStyleProperty =
            DependencyProperty.RegisterAttached(
                                                "GridLineColor",
                                                typeof(Color),
                                                typeof(GridLineColorBehavior),
                                                new PropertyMetadata(default(Color), OnGridLineColorChanged));

        public static Color GetGridLineColor(DependencyObject element)
        {
            return (Color)element.GetValue(GridLineStyleProperty);
        }

        public static void SetGridLineColor(DependencyObject element, Color value)
        {
            element.SetValue(GridLineStyleProperty, value);
        }

        private static void OnGridLineColorChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (!(element is NumericAxis numericAxis))
            {
                return;
            }

            if (e.NewValue is Color color)
            {
                // A new Style is built on each change and replaces any existing MajorGridLineStyle
                // entirely, so setters from an earlier style are not kept.
                Style gridLinesStyle = new Style(typeof(Line));
                gridLinesStyle.Setters.Add(new Setter(Shape.StrokeProperty, new SolidColorBrush(color)));
                gridLinesStyle.Setters.Add(new Setter(UIElement.OpacityProperty, 0.5));
                numericAxis.MajorGridLineStyle = gridLinesStyle;
            }
        }
    }
}
