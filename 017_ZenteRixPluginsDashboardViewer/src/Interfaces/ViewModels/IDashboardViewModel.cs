/*
 * Top-level dashboard view model contract with a read-only title and a deferred-notification
 * collection of pages, one of which can be selected.
 */
using System;
using System.ComponentModel;

using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels
{
    internal interface IDashboardViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        DeferredNotificationObservableCollection<IPageViewModel> Pages { get; }

        IPageViewModel SelectedPage { get; set; }

        string Title { get; }
    }
}
