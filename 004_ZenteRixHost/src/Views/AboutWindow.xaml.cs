/*
 * Hides the about window on close so that the same instance can be shown again. The Closing
 * handler cancels the close, hides the window and calls ClosedAction, which the caller sets.
 * LoadedAction is only stored here. The Ctrl+C command copies one line of details for each
 * selected plugin to the clipboard.
 */
using System.ComponentModel;
using System.Windows;
using System;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Api.Plugins;
using System.Text;

namespace ZenteRix.Host.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window, IAboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            // Every close request, whether from the user or from code, goes through the hide
            // handler.
            this.Closing += HandleAboutWindowClosing;
        }

        #region IAboutWindow Members

        public Action LoadedAction
        {
            get;
            set;
        }

        public Action ClosedAction
        {
            get;
            set;
        }
        #endregion

        private void HandleAboutWindowClosing(object sender, CancelEventArgs e)
        {
            // User clicked 'x' in right corner or shut down Atlas while AboutWindow is open.

            // Do not close the window, just hide it.
            e.Cancel = true;
            this.Hide();

            if (ClosedAction != null)
            {
                ClosedAction.Invoke();
            }
        }

        private void CtrlCCopyCommandCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CtrlCCopyCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Assumes the command is raised on the plugin ListBox; any other sender makes this
            // cast throw.
            var listBox = (System.Windows.Controls.ListBox)sender;
            var selectedItems = listBox.SelectedItems;
            if(selectedItems is not null)
            {
                StringBuilder builder = new StringBuilder();
                foreach (var item in selectedItems)
                {
                    // A direct cast throws on items that are not plugins, so the null check only
                    // skips null items.
                    var plugin = (IAtlasPlugin)item;
                    if (plugin is not null)
                    {
                        builder.AppendLine($"DisplayName: {plugin.DisplayName}, Name: {plugin.Name}, AssemblyVersion: {plugin.AssemblyVersion}, AssemblyFileVersion: {plugin.AssemblyFileVersion}, Identifier: {plugin.Identifier}");
                        // Each pass copies the whole builder, so after the last item the clipboard
                        // holds every line; with two plugins selected it holds two lines. An empty
                        // selection leaves the clipboard unchanged.
                        Clipboard.SetText(builder.ToString());
                    }
                }
            }
        }
    }
}
