/*
 * A window that hides instead of closing: its closing handler cancels the close, hides the window
 * and runs ClosedAction, so the same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Views
{
    /// <summary>
    /// Interaction logic for MaskedEventsWindow.xaml
    /// </summary>
    internal sealed partial class MaskedEventsWindow : Window, IMaskedEventsWindow
    {
        public MaskedEventsWindow()
        {
            InitializeComponent();

            Closing += HandleMaskedEventFilterWindowClosing;
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        /// <summary>
        /// Only detaches the closing handler. After this call, closing the window really closes it.
        /// </summary>
        public void Dispose()
        {
            Closing -= HandleMaskedEventFilterWindowClosing;
        }

        /// <summary>
        /// Before hiding, if no application window is active and a main window exists, the main
        /// window is activated so focus stays in the application.
        /// </summary>
        void HandleMaskedEventFilterWindowClosing(object sender, CancelEventArgs e)
        {
            if (Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) is null &&
                Application.Current?.MainWindow != null)
            {
                Application.Current!.MainWindow!.Activate();
            }

            e.Cancel = true;
            Hide();
            ClosedAction?.Invoke();
        }
    }
}
