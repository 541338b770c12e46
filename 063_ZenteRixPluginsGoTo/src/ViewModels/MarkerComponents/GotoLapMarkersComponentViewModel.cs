/*
 * Builds the list of lap items for a composite session. Markers of type "lapTrigger" are grouped
 * by session and ordered by start timestamp within each group, with a separator between sessions.
 * Each marker is wrapped in a lap item view model, and at most one item is flagged as the fastest
 * lap. The list is filled in a local collection first. A dispatcher-scheduled action then swaps it
 * into the inherited Items and sets the selection, either to the first marker item or to a
 * requested marker id. That id is moved along to a marker that has replaced the requested one.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.GoTo.Extensions;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;
using SELNEVO.Core;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

internal class GotoLapMarkersComponentViewModel : GotoMarkersComponentViewModelBase, IGotoLapMarkersComponentViewModel
{
    /// <summary>
    /// Supplies the dispatcher scheduler. Items and SelectedItem are changed only inside actions
    /// scheduled on it.
    /// </summary>
    private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

    public GotoLapMarkersComponentViewModel(IDispatcherSchedulerProvider dispatcherSchedulerProvider)
    {
        this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
    }

    /// <summary>
    /// SyncItems lists only markers whose MarkerType equals this string by ordinal, case-sensitive
    /// comparison.
    /// </summary>
    protected override string SupportedMarkerType => "lapTrigger";

    public override void SyncItems(ICompositeSessionController compositeSession, bool selectDefault = false, Guid? selectedMarkerId = null)
    {
        // With no session, Items is emptied on the dispatcher and SelectedItem is left untouched.
        if (compositeSession is null)
        {
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                Items.ClearRange();
            });
            return;
        }

        // Filled locally, so Items changes in one ClearAndAddRange call on the dispatcher.
        var markers = new DeferredNotificationObservableCollection<IGotoMarkerItemViewModelBase>();
       
        // Remembers the current fastest item and its marker, so a later, quicker fastest-lap
        // marker can demote it.
        IGotoLapMarkerItemViewModel? fastestLapMarkerViewModel = null;
        IMarker? fastestLapMarker = null;

        SessionKey? lastSessionKey = null;
        // GroupBy keeps groups in order of first appearance. Markers from sessions A, B, A
        // therefore come out as all of A sorted by time, then all of B.
        foreach (var (marker, sessionKey) in compositeSession.Markers
            .GroupBy(m => m.sessionKey)
            .SelectMany(g => g.OrderBy(m => m.marker.StartTimestamp)))
        {
            if (marker.MarkerType != SupportedMarkerType)
            {
                continue;
            }

            // No separator comes before the first lap, because lastSessionKey is still null then.
            if (lastSessionKey.HasValue && lastSessionKey.Value != sessionKey)
            {
                //Add separator if this lap is from a different session than the one before it.
                markers.Add(GotoSeparatorMarkerItemViewModel.Empty);
            }

            // This runs before the item is built, so the dispatcher step searches Items for the
            // replacing marker's id.
            if (marker.PreviousMarkerGuid != marker.MarkerGuid
                && selectedMarkerId == marker.PreviousMarkerGuid)
            {
                //Select the new marker instead of the old one when a marker changes.
                selectedMarkerId = marker.MarkerGuid;
            }

            IGotoLapMarkerItemViewModel lapMarkerItemViewModel;
            // If several markers report IsFastestLap, the one with the strictly shorter duration
            // wins. Ties, and markers whose duration can't be read, keep the earlier winner.
            if (marker.IsFastestLap())
            {
                if (fastestLapMarkerViewModel is null)
                {
                    lapMarkerItemViewModel = marker.ToGoToLapMarkersViewModel(compositeSession, true);
                    fastestLapMarkerViewModel = lapMarkerItemViewModel;
                    fastestLapMarker = marker;
                }
                else if (marker.TryGetDuration(out var duration)
                         && fastestLapMarker!.TryGetDuration(out var fastestDuration)
                         && duration < fastestDuration)
                {
                    //Update marker before changing the fastestLapMarkerViewModel.
                    markers.ReplaceOrAddItem(fastestLapMarkerViewModel, fastestLapMarker.ToGoToLapMarkersViewModel(compositeSession, false));

                    // For fastest laps of 92 s and then 90 s, the 92 s item has just been rebuilt
                    // unflagged and this 90 s item is flagged.
                    lapMarkerItemViewModel = marker.ToGoToLapMarkersViewModel(compositeSession, true);
                    fastestLapMarkerViewModel = lapMarkerItemViewModel;
                    fastestLapMarker = marker;
                }
                else
                {
                    // A fastest-lap marker that is not quicker than the current winner is listed
                    // unflagged.
                    lapMarkerItemViewModel = marker.ToGoToLapMarkersViewModel(compositeSession, false);
                }
            }
            else
            {
                lapMarkerItemViewModel = marker.ToGoToLapMarkersViewModel(compositeSession, false);
            }

            markers.Add(lapMarkerItemViewModel);
            // Set only for listed lap markers, so skipped marker types never cause a separator.
            lastSessionKey = sessionKey;
        }

        Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
        {
            Items.ClearAndAddRange(markers);

            // When selectDefault is true, selectedMarkerId is ignored.
            if (selectDefault)
            {
                //Use FirstOrDefault on the Items collection so that it won't set a
                //separator as the default selected item.
                SelectedItem = Items.FirstOrDefault(x => x is IGoToMarkerItemViewModel) as GoToMarkerItemViewModel;
                return;
            }

            if (selectedMarkerId.HasValue)
            {
                var selectedItem = Items.FirstOrDefault(m => m is IGoToMarkerItemViewModel g && g.MarkerGuid == selectedMarkerId.Value) as GoToMarkerItemViewModel;
                // If no item matches the id, the earlier SelectedItem is kept rather than cleared.
                if (selectedItem is not null)
                {
                    SelectedItem = selectedItem;
                }
            }
        });
    }
}
