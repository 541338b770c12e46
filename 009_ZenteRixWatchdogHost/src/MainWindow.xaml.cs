/*
 * Main window, which hands itself to its view model as the view so the view model can ask for a
 * save path or a yes/no confirmation. Closing either shuts the application down or only hides the
 * window, depending on the view model's AutoExit and the watched process state.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ZenteRix.Diagnostics;

namespace ZenteRix.WatchdogHost
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindowView
    {
        private readonly IMainWindowViewModel viewModel;

        public MainWindow()
        {
            // Set before InitializeComponent so the window starts hidden.
            Visibility = Visibility.Hidden;
            InitializeComponent();
            // The DataContext must already hold an IMainWindowViewModel after InitializeComponent.
            // SetView then lets the view model call back into this window.
            viewModel = (IMainWindowViewModel) DataContext;
            viewModel.SetView(this);
        }

        public string GetPath(string fileName, string filter)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                FileName = fileName,
                Filter = filter,
                AddExtension = true
            };
            // ShowDialog returns a nullable bool, so false and null both count as not confirmed.
            var result = dialog.ShowDialog();

            if (result != true)
            {
                return string.Empty;
            }

            return dialog.FileName;
        }

        public bool RequestUserConfirmation(string title, string message)
        {
            // Returns true unless the user picks No.
            return System.Windows.MessageBox.Show(this, message, title, MessageBoxButton.YesNo) != MessageBoxResult.No;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Shuts down only if AutoExit is set and the watched process is not starting or
            // stopping. Otherwise the close is cancelled and the window is hidden, so it can be
            // shown again later.
            if (viewModel.AutoExit
                && viewModel.OtherProcessState != OtherProcessState.Starting
                && viewModel.OtherProcessState != OtherProcessState.Stopping
                ) 
            { 
                Diagnostics.Watchdog.Logger.Log(NLog.LogLevel.Info, $"OnClosing: Shutdown");
                Application.Current.Shutdown(0);
            }
            else
            {
                Diagnostics.Watchdog.Logger.Log(NLog.LogLevel.Info, $"OnClosing: Hide Window");
                viewModel.IsVisible = false;
                e.Cancel = true;
            }
        }
    }
}
