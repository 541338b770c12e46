/*
 * WPF dialog code-behind that loads its XAML content and, as the window starts closing, asks its
 * view model to check for unsaved changes.
 */
using System.ComponentModel;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Platform.Presentation.Wpf;

namespace ZenteRix.Plugins.Scatterplot.Dialogs;

/// <summary>
/// Interaction logic for BestFitLineParameterSetDialog.xaml
/// </summary>
public partial class BestFitLineParameterSetDialog : AtlasWindow, IBestFitLineParameterSetDialog
{
    public BestFitLineParameterSetDialog()
    {
        InitializeComponent();
        Closing += HandleWindowClosing;
    }

    /// <summary>
    /// DataContext must already be a BestFitLineParameterSetDialogViewModel here, or the cast
    /// throws.
    /// </summary>
    private void HandleWindowClosing(object? sender, CancelEventArgs e)
    {
        ((BestFitLineParameterSetDialogViewModel)DataContext).CheckChangesSaved();
    }
}
