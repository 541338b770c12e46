/*
 * Window code-behind that turns every close request into a hide, so the single registered window
 * can be shown again; Dispose removes the closing handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

using ZenteRix.Plugins.ErrorFilterDisplay.Interfaces;

namespace ZenteRix.Plugins.ErrorFilterDisplay.View
{
    [ExcludeFromCodeCoverage]
    internal sealed partial class ErrorFilterWindow : IErrorFilterWindow
    {
        public ErrorFilterWindow()
        {
            InitializeComponent();
            Closing += HandleErrorFilterWindowClosing;
        }

        public Action? ClosedAction { get; set; }
        public Action? LoadedAction { get; set; }

        public void Dispose()
        {
            Closing -= HandleErrorFilterWindowClosing;
        }

        private void HandleErrorFilterWindowClosing(object? sender, CancelEventArgs e)
        {
            // When no application window is still active, the main window gets focus back.
            if(Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) == null && Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
            }

            // Cancelling the close keeps the window alive, and ClosedAction runs after the window
            // is hidden.
            e.Cancel = true;
            Hide();
            ClosedAction?.Invoke();
        }
    }
}
