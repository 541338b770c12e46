using System.Drawing;
using System.Windows;

namespace ZenteRix.Plugins.Controls.Helpers
{
    public static class WindowHelper
    {
        /// <summary>
        /// The main window's bounds on the screen, in device pixels.
        /// </summary>
        public static Rectangle GetMainWindowRectangle()
        {
            var window = Application.Current.MainWindow;
            var source = PresentationSource.FromVisual(window);
            var toDevice = source?.CompositionTarget?.TransformToDevice ?? System.Windows.Media.Matrix.Identity;
            var topLeft = toDevice.Transform(new System.Windows.Point(window.Left, window.Top));
            var size = toDevice.Transform(new System.Windows.Point(window.ActualWidth, window.ActualHeight));
            return new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)size.X, (int)size.Y);
        }

        /// <summary>
        /// The main window's width, in device-independent units; 0 while there is no main window.
        /// </summary>
        public static double GetMainWindowWidth()
        {
            return Application.Current?.MainWindow?.ActualWidth ?? 0;
        }
    }
}
