using ZenteRix.Host.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace ZenteRix.Host.WindowsOrganize
{
    /// <summary>
    /// A thin adapter exposing screen bounds in device pixels, so the organiser can be tested
    /// without real monitors.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DisplayScreen : IDisplayScreen
    {
        private readonly Screen screen;

        public DisplayScreen(Screen screen)
        {
            this.screen = screen;
        }

        public int Bottom => screen.Bounds.Bottom;
        public int Left => screen.Bounds.Left;
        public int Right => screen.Bounds.Right;
        public int Top => screen.Bounds.Top;
    }
}
