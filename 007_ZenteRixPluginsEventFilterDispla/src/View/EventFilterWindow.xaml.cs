/*
 * Window for the event filter that is never really closed by the user. A close request is
 * cancelled, the window is hidden, focus goes back to the main window if no window is active, and
 * ClosedAction is invoked. This lets the single registered instance be shown again.
 */
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using ZenteRix.Plugins.EventFilterDisplay.Interfaces;

namespace ZenteRix.Plugins.EventFilterDisplay.View
{
    /// <summary>
    ///     Interaction logic for EventFilterWindow.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed partial class EventFilterWindow : Window, IEventFilterWindow
    {
        public EventFilterWindow()
        {
            this.InitializeComponent();
            // The handler attached here is detached in Dispose.
            this.Closing += this.HandleEventFilterWindowClosing;
        }

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }

        public void Dispose()
        {
            this.Closing -= this.HandleEventFilterWindowClosing;
        }

        private void HandleEventFilterWindowClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // Returns focus to the application's main window when no window is active, so focus is
            // not left on nothing after this one hides.
            var activeWindow = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            if (activeWindow == null)
            {
                if (Application.Current?.MainWindow != null)
                {
                    Application.Current.MainWindow.Activate();
                }
            }
            // Cancelling the close and hiding keeps the same window object usable by later Show
            // calls. ClosedAction is still raised so listeners see a close.
            e.Cancel = true;
            this.Hide();
            this.ClosedAction?.Invoke();
        }
    }
}
