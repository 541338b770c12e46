/*
 * When the mouse enters the MenuItem, the behavior asks its DataContext to refresh its available
 * sets. This only happens if the DataContext is an IDataSourceSessionSummariesViewModel.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours;

#nullable enable
[ExcludeFromCodeCoverage]
internal sealed class MenuItemSetRefreshBehavior : Behavior<MenuItem>
{
    #region Override Methods

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseEnter += HandleAssociatedObjectMouseEnter;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.MouseEnter -= HandleAssociatedObjectMouseEnter;
    }

    #endregion Override Methods

    #region Event Handling

    private void HandleAssociatedObjectMouseEnter(object sender, RoutedEventArgs routedEventArgs)
    {
        // Any other DataContext, or none, makes mouse-enter do nothing.
        var viewModel = AssociatedObject.DataContext as IDataSourceSessionSummariesViewModel;
        if (viewModel is null)
        {
            return;
        }

        viewModel.RefreshAvailableSets();
    }

    #endregion Event Handling
}
#nullable disable
