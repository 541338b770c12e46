using ZenteRix.Host.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Forms;

namespace ZenteRix.Host.WindowsOrganize
{
    /// <summary>
    /// A thin adapter exposing screen bounds in device-independent units, those of window
    /// positions, so the organiser can be tested without real monitors.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DisplayScreen : IDisplayScreen
    {
        private readonly Screen screen;
        private readonly DpiScale dpiScale;

        public DisplayScreen(Screen screen, DpiScale dpiScale)
        {
            this.screen = screen;
            this.dpiScale = dpiScale;
        }

        public int Bottom => (int) (screen.Bounds.Bottom / dpiScale.DpiScaleY);
        public int Left => (int) (screen.Bounds.Left / dpiScale.DpiScaleX);
        public int Right => (int) (screen.Bounds.Right / dpiScale.DpiScaleX);
        public int Top => (int) (screen.Bounds.Top / dpiScale.DpiScaleY);
    }
}
