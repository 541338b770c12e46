/*
 * Closing the window only hides it and raises ClosedAction, so the same instance can be shown
 * again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;

namespace ZenteRix.Plugins.ConfigurationManagement.Views
{
    internal partial class ImportExportWindow : Window, IImportExportWindow
    {
        public ImportExportWindow()
        {
            InitializeComponent();

            Closing += HandleImportExportWindowClosing;     
        }

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }

        private void HandleImportExportWindowClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window alive, because a WPF window that has fully closed cannot
            // be shown again.
            e.Cancel = true;
            // The owner is activated before hiding, so focus returns to it.
            Owner?.Activate();
            Hide();
            ClosedAction?.Invoke();
        }

    }
}
