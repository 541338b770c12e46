/*
 * What a view binds to for a marker list: the items, the selected item, and SyncItems to rebuild
 * the items from a session, with optional arguments asking for a default selection or a marker id.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

public interface IGotoMarkersComponentViewModelBase
{
    DeferredNotificationObservableCollection<IGotoMarkerItemViewModelBase> Items { get; }
    IGotoMarkerItemViewModelBase? SelectedItem { get; set; }
    void SyncItems(ICompositeSessionController compositeSession, bool selectDefault = false, Guid? selectedMarkerId = null);
}
