/*
 * Hosts the editor for session-details defaults and works around stale validation inside a tab. On
 * load it keeps the Text binding of the tooltipLimit box. When the view is hidden while that
 * binding has an error, it writes the view model's MaxSelectedProperties back to itself.
 * DataContext is also exposed through IView.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.ViewModel;

namespace ZenteRix.Plugins.F1Timeline.View;

[ExcludeFromCodeCoverage]
public partial class SessionDetailsDefaultsConfigurationView : UserControl, ISessionDetailsDefaultsConfigurationView
{
    #region Constructors

    public SessionDetailsDefaultsConfigurationView()
    {
        InitializeComponent();
    }

    #endregion

    #region Private Methods

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // This field is null until Loaded runs, so before then the visibility handler does
        // nothing.
        txtBoxBinding = tooltipLimit.GetBindingExpression(TextBox.TextProperty);
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // revalidate: need to do this due to being part of a tab control. IsVisibleChanged seems to be a reliable event...
        if ((bool)e.NewValue == false && txtBoxBinding != null && txtBoxBinding.HasValidationError)
        {
            var viewModel = DataContext as SessionDetailsDefaultsViewModel;
            viewModel.MaxSelectedProperties = viewModel.MaxSelectedProperties;
        }
    }

    #endregion

    #region Private Instance Fields

    private BindingExpression txtBoxBinding;
    #endregion

    #region IView Implementation
    object IView.DataContext
    {
        get => DataContext;
        set => DataContext = value;
    }
    #endregion
}
