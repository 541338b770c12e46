/*
 * Hosts the dashboard in a window that hides instead of closing, so the same instance can be shown
 * again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;

namespace ZenteRix.Plugins.Dashboard.Viewer.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class DashboardWindow : Window, IDashboardWindow
    {
        public DashboardWindow()
        {
            InitializeComponent();
            Closing += HandleDashboardWindowClosing;
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        private void HandleDashboardWindowClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive; ClosedAction then tells the owner that
            // the window was hidden.
            e.Cancel = true;
            Hide();
            ClosedAction?.Invoke();
        }
    }
}
