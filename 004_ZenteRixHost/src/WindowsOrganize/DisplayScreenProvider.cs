/*
 * Wraps monitors as DisplayScreen adapters whose bounds are divided by the main window's DPI
 * scale. GetAtlasMainWindowScreen picks the monitor that holds the main window through its native
 * handle. Provide wraps every connected monitor.
 */
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Views;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;

namespace ZenteRix.Host.WindowsOrganize
{
    [ExcludeFromCodeCoverage]
    internal class DisplayScreenProvider : IDisplayScreenProvider
    {
        private readonly MainWindow mainWindow;

        public DisplayScreenProvider(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        public IDisplayScreen GetAtlasMainWindowScreen()
        {
            return new DisplayScreen(Screen.FromHandle(new WindowInteropHelper(mainWindow).Handle), VisualTreeHelper.GetDpi(mainWindow));
        }

        public IReadOnlyList<IDisplayScreen> Provide()
        {
            var dpiScale = VisualTreeHelper.GetDpi(mainWindow);
            // Applies one scale, the main window's, to every monitor; at 150% a right edge at
            // pixel 1920 becomes 1280.
            return Screen.AllScreens.Select(screen => new DisplayScreen(screen, dpiScale)).ToList();
        }
    }
}
