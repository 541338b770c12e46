// Stand-in for the Bing Maps WPF control's Map: a panel that places its pushpins on a Web Mercator view around Center at
// ZoomLevel, lets the user pan (drag) and zoom (wheel), and raises TargetViewChanged when the view changes. No tiles are drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Map : Panel
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            nameof(Center), typeof(Location), typeof(Map),
            new FrameworkPropertyMetadata(new Location(), FrameworkPropertyMetadataOptions.AffectsArrange, HandleViewChanged, CoerceCenter));

        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
            nameof(ZoomLevel), typeof(double), typeof(Map),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange, HandleViewChanged, CoerceZoomLevel));

        private const double TileSize = 256;
        private const double MinimumZoomLevel = 1;
        private const double MaximumZoomLevel = 21;
        private const double MaximumLatitude = 85.05112878;

        private Point? dragStart;

        public Map()
        {
            Background = Brushes.LightSteelBlue;
            ClipToBounds = true;
        }

        public event EventHandler<MapEventArgs> TargetViewChanged;

        /// <summary>
        /// The location at the middle of the map; kept within the projection's latitudes and longitudes -180..180.
        /// </summary>
        public Location Center
        {
            get { return (Location)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
            }

            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Point centre = Project(Center);
            foreach (UIElement child in InternalChildren)
            {
                Location location = (child as Pushpin)?.Location;
                if (location == null)
                {
                    child.Arrange(new Rect(finalSize));
                    continue;
                }

                Point point = Project(location);
                double x = point.X - centre.X + finalSize.Width / 2 - child.DesiredSize.Width / 2;
                double y = point.Y - centre.Y + finalSize.Height / 2 - child.DesiredSize.Height / 2;
                child.Arrange(new Rect(new Point(x, y), child.DesiredSize));
            }

            return finalSize;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart == null)
            {
                return;
            }

            Point position = e.GetPosition(this);
            Point centre = Project(Center);
            Center = Unproject(new Point(centre.X - (position.X - dragStart.Value.X), centre.Y - (position.Y - dragStart.Value.Y)));
            dragStart = position;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            dragStart = null;
            ReleaseMouseCapture();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            ZoomLevel += Math.Sign(e.Delta);
        }

        private static void HandleViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var map = (Map)d;
            map.TargetViewChanged?.Invoke(map, new MapEventArgs());
        }

        private static object CoerceCenter(DependencyObject d, object value)
        {
            var location = value as Location ?? new Location();
            double longitude = ((location.Longitude + 180) % 360 + 360) % 360 - 180;
            double latitude = Math.Max(-MaximumLatitude, Math.Min(MaximumLatitude, location.Latitude));
            return new Location(latitude, longitude);
        }

        private static object CoerceZoomLevel(DependencyObject d, object value)
        {
            return Math.Max(MinimumZoomLevel, Math.Min(MaximumZoomLevel, (double)value));
        }

        private double WorldSize => TileSize * Math.Pow(2, ZoomLevel);

        private Point Project(Location location)
        {
            double sinLatitude = Math.Sin(location.Latitude * Math.PI / 180);
            double x = (location.Longitude + 180) / 360;
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);
            return new Point(x * WorldSize, y * WorldSize);
        }

        private Location Unproject(Point point)
        {
            double x = point.X / WorldSize - 0.5;
            double y = 0.5 - point.Y / WorldSize;
            double latitude = 90 - 360 * Math.Atan(Math.Exp(-y * 2 * Math.PI)) / Math.PI;
            return new Location(latitude, 360 * x);
        }
    }
}
