using System;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// Shows a window and brings it to the front.
    /// </summary>
    public static class WindowExtensions
    {
        public static void ShowAndActivate(this IWindow window)
        {
            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Shows the window modally; it is activated once its modal loop runs.
        /// </summary>
        public static bool? ShowDialogAndActivate(this IWindow window)
        {
            window.Dispatcher.BeginInvoke(new Action(() => window.Activate()));
            return window.ShowDialog();
        }
    }
}
