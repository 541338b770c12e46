/*
 * Renders a WPF element into a frozen bitmap so it can be bound as an image source. Convert
 * returns null for anything that is not a FrameworkElement. Otherwise it forces a fresh measure
 * and arrange pass, reads the bounds of what the element draws, and passes that size to
 * GetImageSource. GetImageSource rejects negative sizes before drawing. The bitmap is made by
 * painting the element through a VisualBrush onto a DrawingVisual, then rendering that at 96 DPI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    // Derived from https://msdn.microsoft.com/en-us/library/ff750598.aspx
    [ValueConversion(typeof(FrameworkElement), typeof(ImageSource))]
    public sealed class FrameworkElementToImageSourceConverter : OneWayValueConverterBase
    {
        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var frameworkElement = value as FrameworkElement;
            if (frameworkElement == null)
            {
                return null;
            }

            return GetImageSourceWithLayoutUpdate(frameworkElement);
        }

        /// <summary>
        /// Zero passes the checks; only a negative width or height throws.
        /// </summary>
        public ImageSource GetImageSource(Visual visual, double width, double height)
        {
            ThrowSizeOutOfRangeException(width, "width");
            ThrowSizeOutOfRangeException(height, "height");

            return GetBitmapSource(visual, width, height);
        }

        public ImageSource GetImageSourceWithLayoutUpdate(FrameworkElement frameworkElement)
        {
            // An element that draws nothing has empty bounds whose width is negative infinity, so
            // GetImageSource throws ArgumentOutOfRangeException for it.
            Rect updatedBounds = UpdatedLayout(frameworkElement);
            return GetImageSource(frameworkElement, updatedBounds.Width, updatedBounds.Height);
        }

        #endregion

        #region Private Static Methods

        private static BitmapSource GetBitmapSource(Visual visual, double width, double height)
        {
            var size = new Size(width, height);

            // Fractional sizes are rounded up so no drawn edge is cut off; for example, 10.2 by
            // 5.0 gives an 11 by 5 pixel bitmap.
            var bitmap = new RenderTargetBitmap(
                (int)Math.Ceiling(size.Width),
                (int)Math.Ceiling(size.Height),
                96, // Documented value used by WPF path and not overriden in WPF renderer
                96, // Documented value used by WPF path and not overriden in WPF renderer
                PixelFormats.Pbgra32);

            var drawingVisual = new DrawingVisual();

            using (DrawingContext context = drawingVisual.RenderOpen())
            {
                // Painting through a VisualBrush draws the element's current look without taking
                // it out of its own visual tree.
                var visualBrush = new VisualBrush(visual);
                context.DrawRectangle(visualBrush, null, new Rect(new Point(), size));
            }

            bitmap.Render(drawingVisual);

            // Freezing makes the bitmap read-only and usable from other threads.
            bitmap.Freeze();
            return bitmap;
        }

        private static void ThrowSizeOutOfRangeException(double size, string sizeName)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException(sizeName);
            }
        }

        private static Rect UpdatedLayout(UIElement frameworkElement)
        {
            frameworkElement.InvalidateMeasure();
            frameworkElement.InvalidateArrange();

            // Measuring against infinite space lets the element report its natural size without
            // constraint.
            frameworkElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The element is arranged at its desired size at the origin, so the bounds read below
            // match what was measured.
            frameworkElement.Arrange(new Rect(frameworkElement.DesiredSize));

            frameworkElement.UpdateLayout();

            // Descendant bounds cover everything the element and its children draw, which can
            // differ from DesiredSize.
            return VisualTreeHelper.GetDescendantBounds(frameworkElement);
        }

        #endregion
    }
}
