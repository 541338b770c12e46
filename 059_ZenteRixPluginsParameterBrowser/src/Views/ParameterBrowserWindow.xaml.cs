/*
 * The window is hidden rather than closed, so the single shared instance can be shown again.
 * Before hiding, if no application window is active, the main window is activated so focus stays
 * in the application.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;

namespace ZenteRix.Plugins.ParameterBrowser.Views
{
    /// <summary>
    /// Interaction logic for ParameterBrowserWindow.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ParameterBrowserWindow : AtlasWindow, IParameterBrowserWindow
    {
        public ParameterBrowserWindow()
        {
            InitializeComponent();
            Closing += HandleParameterBrowserWindowClosing;
        }

        private void HandleParameterBrowserWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) is null)
            {
                Application.Current.MainWindow.Activate();
            }

            // Cancelling the close keeps the window object alive for the next Show call.
            e.Cancel = true;
            Hide();
        }
    }
}
