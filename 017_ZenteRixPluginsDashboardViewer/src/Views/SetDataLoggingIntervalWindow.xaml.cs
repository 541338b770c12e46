/*
 * Dialog code-behind whose buttons only set DialogResult, which in WPF closes a window shown with
 * ShowDialog.
 */
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace ZenteRix.Plugins.Dashboard.Viewer.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class SetDataLoggingIntervalWindow : Window, ISetDataLoggingIntervalWindow
    {
        public SetDataLoggingIntervalWindow()
        {
            InitializeComponent();
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Yields false to the ShowDialog caller; the window must have been opened as a dialog.
            DialogResult = false;
        }

        private void OnOkButtonClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
