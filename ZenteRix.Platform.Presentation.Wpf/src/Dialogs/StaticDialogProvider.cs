using System;
using System.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Dialogs for code that runs before (or outside) the container: start-up failures and unhandled
    /// exceptions.
    /// </summary>
    public static class StaticDialogProvider
    {
        public static void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(message, Application.Current?.MainWindow?.Title ?? AppDomain.CurrentDomain.FriendlyName,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowExceptionDialog(Exception exception)
        {
            MessageBox.Show(exception.ToString(), exception.GetType().Name, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
