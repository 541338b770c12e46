using System.Windows;
using System.Windows.Media;
using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Draws the small icons that mark a session set by its colour: a tag filled with the colour, with a
    /// lock when the window is locked to its set or a tick when the set is checked; and the collapse arrow of a lane.
    /// </summary>
    public static class IconGenerator
    {
        private const double Size = 16;

        private static readonly Geometry TagGeometry = Geometry.Parse("M 1,4 L 10,4 L 15,8 L 10,12 L 1,12 Z");

        private static readonly Geometry CheckGeometry = Geometry.Parse("M 8,11 L 11,14 L 15,7");

        private static readonly Geometry CollapsedGeometry = Geometry.Parse("M 5,3 L 12,8 L 5,13 Z");

        private static readonly Geometry ExpandedGeometry = Geometry.Parse("M 3,5 L 13,5 L 8,12 Z");

        private static readonly Geometry LockGeometry = Geometry.Parse("M 9,9 L 15,9 L 15,15 L 9,15 Z M 10,9 L 10,7 A 2,2 0 0 1 14,7 L 14,9 L 13,9 L 13,7 A 1,1 0 0 0 11,7 L 11,9 Z");

        public static ImageSource CreateSessionTagIcon(AtlasColor color)
        {
            return CreateIcon(color, false);
        }

        public static ImageSource CreateSessionLockTagIcon(AtlasColor color)
        {
            return CreateIcon(color, true);
        }

        /// <summary>
        /// The set's tag, with a tick when <paramref name="isChecked"/>.
        /// </summary>
        public static ImageSource CreateSessionTagIconWithCheck(AtlasColor color, bool isChecked)
        {
            var group = CreateTagDrawing(color);
            if (isChecked)
            {
                group.Children.Add(new GeometryDrawing(null, new Pen(Brushes.Black, 2), CheckGeometry));
            }

            return Freeze(group);
        }

        /// <summary>
        /// The arrow of a lane: pointing right when the lane is collapsed, down when it is expanded.
        /// </summary>
        public static ImageSource CreateCollapseIcon(bool isCollapsed)
        {
            var group = new DrawingGroup();
            group.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, Size, Size))));
            group.Children.Add(new GeometryDrawing(Brushes.Gray, null, isCollapsed ? CollapsedGeometry : ExpandedGeometry));
            return Freeze(group);
        }

        private static ImageSource CreateIcon(AtlasColor color, bool locked)
        {
            var group = CreateTagDrawing(color);
            if (locked)
            {
                group.Children.Add(new GeometryDrawing(Brushes.Black, null, LockGeometry));
            }

            return Freeze(group);
        }

        private static DrawingGroup CreateTagDrawing(AtlasColor color)
        {
            var fill = new SolidColorBrush(color != null ? Color.FromArgb(color.A, color.R, color.G, color.B) : Colors.Transparent);
            var group = new DrawingGroup();
            // A transparent square keeps every icon the same size, tag or tag with lock.
            group.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, Size, Size))));
            group.Children.Add(new GeometryDrawing(fill, new Pen(Brushes.Black, 1), TagGeometry));
            return group;
        }

        private static ImageSource Freeze(DrawingGroup group)
        {
            var image = new DrawingImage(group);
            image.Freeze();
            return image;
        }
    }
}
