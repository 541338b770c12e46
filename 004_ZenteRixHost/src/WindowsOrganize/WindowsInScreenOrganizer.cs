using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Host.Interfaces;
using System.Linq;

namespace ZenteRix.Host.WindowsOrganize
{
    /// <summary>
    /// organize the window positions on start. this includes, if the window splitter is not visible in the active screens bounds, move it to the primary window location. cna be reused for add-on events.
    /// this is needed due to a known atlas bug of not remembering screen locations.
    /// </summary>
    internal class WindowsInScreenOrganizer
    {
        private readonly IActiveWindowsProvider activeWindowsProvider;
        private readonly IDisplayScreenProvider displayScreenProvider;

        public WindowsInScreenOrganizer(IActiveWindowsProvider activeWindowsProvider, IDisplayScreenProvider displayScreenProvider)
        {
            this.activeWindowsProvider = activeWindowsProvider;
            this.displayScreenProvider = displayScreenProvider;
        }

        /// <summary>
        /// Moves each visible window whose top-left corner lies on no current screen to the centre
        /// of the main window's screen. Nothing is done for windows already on a screen.
        /// </summary>
        public void Organize()
        {
            var windows = activeWindowsProvider.Provide();
            var screens = displayScreenProvider.Provide();

            // outside the screen means top left corner is not within any of the active screen bounds.
            var windowsOutsideTheActiveDisplayScreenBoundsAfterswitchingMonitors = windows.Select(window => new { window, visibleInOneActiveScreenBound = screens.Any(scr => WindowTopLeftVisibleInTheScreenBound(window, scr)) })
                                                                                          .Where(a => !a.visibleInOneActiveScreenBound)
                                                                                          .Select(a => a.window).ToList();

            foreach (var window in windowsOutsideTheActiveDisplayScreenBoundsAfterswitchingMonitors)
            {
                MoveWindowToPrimaryWindowLocation(window);
            }
        }

        private void MoveWindowToPrimaryWindowLocation(IWindow window)
        {
            // The screen is looked up again for each window, so every moved window lands on the
            // same screen as the main window.
            var mainScreen = displayScreenProvider.GetAtlasMainWindowScreen();

            // The window is resized before centring so the computed offset is never negative. An
            // oversized window would otherwise start off-screen.
            ResizeWindowIfBiggerThanScreen(window, mainScreen);

            MoveToCenterOfScreen(window, mainScreen);
        }

        private static void MoveToCenterOfScreen(IWindow window, IDisplayScreen mainScreen)
        {
            var screenWidth = mainScreen.Right - mainScreen.Left;
            var screenHeight = mainScreen.Bottom - mainScreen.Top;

            // center the window
            window.Top = mainScreen.Top + (screenHeight - window.Height) / 2;
            // For example, a screen with Left=1920 and width 1920, and a window 800 wide, gives
            // Left = 1920 + 560 = 2480.
            window.Left = mainScreen.Left + (screenWidth - window.Width) / 2;
        }

        private static void ResizeWindowIfBiggerThanScreen(IWindow window, IDisplayScreen mainScreen)
        {
            var screenWidth = mainScreen.Right - mainScreen.Left;
            var screenHeight = mainScreen.Bottom - mainScreen.Top;

            // Make sure the splitter window fits in the screen. If not set the width/height to the max.
            if (window.Width > screenWidth)
            {
                // The window is shrunk to exactly the screen size, so it then centres at the
                // screen origin.
                window.Width = screenWidth;
            }

            if (window.Height > screenHeight)
            {
                window.Height = screenHeight;
            }
        }

        private static bool WindowLeftEdgeInTheScreenBound(IWindow window, IDisplayScreen scr)
        {
            return window.Left >= scr.Left && window.Left <= scr.Right;
        }

        private static bool WindowTopEdgeInTheScreenBound(IWindow window, IDisplayScreen scr)
        {
            return window.Top >= scr.Top && window.Top <= scr.Bottom;
        }

        /// <summary>
        /// Only the top-left corner is tested. A window whose corner is on a screen but whose body
        /// runs off the edge is left alone.
        /// </summary>
        private static bool WindowTopLeftVisibleInTheScreenBound(IWindow window, IDisplayScreen scr)
        {
            return WindowLeftEdgeInTheScreenBound(window, scr) && WindowTopEdgeInTheScreenBound(window, scr);
        }
    }
}
