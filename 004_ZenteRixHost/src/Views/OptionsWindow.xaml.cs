using System;
using System.Windows;
using ZenteRix.Host.ViewModels;

namespace ZenteRix.Host.Views;

/// <summary>
/// The options window: OK saves the settings and closes it, Cancel closes it; its view model goes with it.
/// </summary>
internal partial class OptionsWindow
{
    public OptionsWindow()
    {
        InitializeComponent();
        Closed += (sender, args) => (DataContext as IDisposable)?.Dispose();
    }

    private void HandleOkButtonClick(object sender, RoutedEventArgs e)
    {
        // Saved before the window closes, while the pages' view models still listen for the save.
        (DataContext as OptionsWindowViewModel)?.SaveCommand.Execute(null);
        Close();
    }
}
