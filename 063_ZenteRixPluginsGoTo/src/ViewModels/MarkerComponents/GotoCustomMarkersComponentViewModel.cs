using System;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.Extensions;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;
using SELNEVO.Core;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

/// <summary>
/// Lists markers of the supported type from all sessions of a composite session. Each session forms
/// a contiguous block sorted by start time, with separators between blocks.
/// </summary>
internal class GotoCustomMarkersComponentViewModel : GotoMarkersComponentViewModelBase, IGotoCustomMarkersComponentViewModel
{
    public GotoCustomMarkersComponentViewModel(IDispatcherSchedulerProvider dispatcherSchedulerProvider)
    {
        this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
    }

    private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

    public override void SyncItems(ICompositeSessionController? compositeSession, bool selectDefault = false,
        Guid? selectedMarkerId = null)
    {
        if (compositeSession == null)
        {
            // clear out the list to be behavior consistent with a null controller if we return
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () => { Items.ClearRange(); });

            return;
        }

        // Fully formed and populate the custom marker items
        DeferredNotificationObservableCollection<IGotoMarkerItemViewModelBase> markers = new();

        SessionKey? previousSessionKey = null;

        // GroupBy keeps the order in which sessions first appear. Markers are ordered by start
        // timestamp within each session only.
        foreach ((var marker, SessionKey sessionKey) in compositeSession.Markers.GroupBy(m => m.sessionKey)
                     .SelectMany(g => g.OrderBy(m => m.marker.StartTimestamp)))
        {
            if (marker.MarkerType != SupportedMarkerType)
            {
                continue;
            }

            // add a separator between markers of different sessions
            if (previousSessionKey.HasValue && previousSessionKey != sessionKey)
            {
                markers.Add(GotoSeparatorMarkerItemViewModel.Empty);
            }

            // this could have been a copy of a marker to the same session. In that case, we update the tracking id just in case it is the marker selected
            if (marker.PreviousMarkerGuid != marker.MarkerGuid)
            {
                if (selectedMarkerId == marker.PreviousMarkerGuid)
                {
                    selectedMarkerId = marker.MarkerGuid;
                }
            }

            // A null conversion adds nothing, but the session key is still recorded for the
            // separator check.
            var gotoMarker = marker.ToGoToMarkerItemViewModel(compositeSession);
            if (gotoMarker != null)
            {
                markers.Add(gotoMarker);
            }

            previousSessionKey = sessionKey;
        }

        // populate the collection and select the item
        Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
        {
            Items.ClearAndAddRange(markers);

            // selectDefault takes precedence over selectedMarkerId. Separators are skipped when
            // picking the first item.
            if (selectDefault)
            {
                SelectedItem =
                    Items.FirstOrDefault(x => x is IGoToMarkerItemViewModel) as GoToMarkerItemViewModel;
                return;
            }

            // An id that no longer matches any item leaves SelectedItem unchanged.
            if (selectedMarkerId != null)
            {
                var selectedMarker = Items.FirstOrDefault(m =>
                        (m as IGoToMarkerItemViewModel)?.MarkerGuid == selectedMarkerId.Value) as
                    GoToMarkerItemViewModel;
                if (selectedMarker != null)
                {
                    SelectedItem = selectedMarker;
                }
            }
        });
    }

    protected override string SupportedMarkerType => "MARKER";
}
