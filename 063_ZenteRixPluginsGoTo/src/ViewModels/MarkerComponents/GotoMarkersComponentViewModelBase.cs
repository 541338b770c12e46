/*
 * Shared state for marker list components: an Items collection created once in the constructor,
 * and a SelectedItem that raises change notification through SetProperty. Subclasses name the
 * marker type they accept and implement SyncItems to refill Items from a composite session.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

internal abstract class GotoMarkersComponentViewModelBase : ViewModelBase, IGotoMarkersComponentViewModelBase
{
    protected GotoMarkersComponentViewModelBase()
    {
        Items = new DeferredNotificationObservableCollection<IGotoMarkerItemViewModelBase>();
    }

    protected abstract string SupportedMarkerType { get; }

    /// <summary>
    /// Get-only, so subclasses refill this single instance rather than replacing it.
    /// </summary>
    public DeferredNotificationObservableCollection<IGotoMarkerItemViewModelBase> Items { get; }

    private IGotoMarkerItemViewModelBase? selectedItem;

    public IGotoMarkerItemViewModelBase? SelectedItem
    {
        get => selectedItem;
        set => SetProperty(ref selectedItem, value);
    }

    public abstract void SyncItems(ICompositeSessionController compositeSession, bool selectDefault = false, Guid? selectedMarkerId = null);
}
