// Stand-in for the Bing Maps WPF control's Pushpin: a round marker drawn in its Background, placed by the Map at its Location.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Pushpin : Control
    {
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            nameof(Location), typeof(Location), typeof(Pushpin),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        private const double Diameter = 16;

        static Pushpin()
        {
            BackgroundProperty.OverrideMetadata(typeof(Pushpin),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0xFF, 0x8C, 0x00)), FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public Location Location
        {
            get { return (Location)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(Diameter, Diameter);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawEllipse(Background, new Pen(Brushes.White, 2), new Point(Diameter / 2, Diameter / 2), Diameter / 2, Diameter / 2);
        }
    }
}
