/*
 * Keeps an observable list of marker view models in step with a composite session's markers, and
 * tracks the selected marker. SynchroniseMarkers is the entry point. For a primary session it
 * ensures range selectors sit at the top and rebuilds custom markers; otherwise it strips both. It
 * then updates or inserts the other markers grouped by type, with separators, drops view models
 * whose markers vanished, tidies separators and keeps one fastest-lap flag. Selection changes
 * through the property, which raises SelectedMarkerChanged after the first real assignment, or
 * through SetLapMarkerSelectionFromPoint, which writes the field directly and only raises
 * PropertyChanged.
 */
using System;
using System.Linq;

using Autofac;

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.F1Timeline.Helpers;

using System.Collections.Generic;
using ZenteRix.Api;
using System.Collections.Immutable;
using SELNEVO.Core;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.F1Timeline.Properties;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    class CompositeSessionItemViewModel : ZenteRix.Api.Presentation.ViewModels.ViewModelBase, ICompositeSessionItemViewModel
    {
        private readonly ILapMarkerViewModelFactory lapMarkerViewModelFactory;
        /// <summary>
        /// Order after a primary sync: fastest lap, all laps, all timed laps, separator, then
        /// custom-marker groups, then the type-grouped markers.
        /// </summary>
        public DeferredNotificationObservableCollection<MarkerViewModel> Markers { get; } = new DeferredNotificationObservableCollection<MarkerViewModel>();
        private MarkerViewModel selectedMarker;
        /// <summary>
        /// Stays true until the first assignment that changes the marker. That assignment is stored
        /// and notified, but skips OnSelected and SelectedMarkerChanged.
        /// </summary>
        private bool  initialSetOfSelectedLap = true;

        public CompositeSessionItemViewModel(ILapMarkerViewModelFactory lapMarkerViewModelFactory)
        {
            this.lapMarkerViewModelFactory = lapMarkerViewModelFactory;
        }

        public event EventHandler<MarkerViewModel> SelectedMarkerChanged;

        public MarkerViewModel SelectedMarker
        {
            get => selectedMarker;
            set
            {
                // Equality is by MarkerGuid, so a different instance with the same guid is
                // ignored; null to null also returns early and leaves the initial flag set.
                if (selectedMarker?.MarkerGuid == value?.MarkerGuid)
                {
                    return;
                }
                selectedMarker = value;
                if (!initialSetOfSelectedLap)
                {
                    selectedMarker?.OnSelected();
                    SelectedMarkerChanged?.Invoke(this, value);
                }
                initialSetOfSelectedLap = false;
                NotifyPropertyChanged(nameof(SelectedMarker));
            }
        }
        
        public void SynchroniseMarkers(ICompositeSessionController compositeSession)
        {
            IImmutableList<(IMarker, SessionKey)> markers = compositeSession?.Markers;
            if (markers == null)
            {
                DisposeMarkers();
                // DisposeMarkers does not remove items, so the list is cleared separately.
                Markers.Clear();
                return;
            }

            if (compositeSession.IsPrimary)
            {
                CreateOrUpdateRangeSelectors(compositeSession, markers);
                InsertOrUpdateCustomMarkers(compositeSession, markers);
            }
            else
            {
                RemoveRangeSelectorAndNonLapMarkers();
            }

            // These carry across groups so a new marker is inserted right after the previously
            // processed one, not at the end.
            SessionKey? lastSessionKey = null;
            Guid? lastMarkerGuid = null;
            
            foreach (IGrouping<string, (IMarker, SessionKey)> markerGroup in markers.Where(m => !m.Item1.IsCustomMarker())
                .GroupBy(s => s.Item1.MarkerType))
            {
                // Each type group starts with a separator unless the list already ends in one.
                bool pendingSeparator = markerGroup.Any() && Markers.LastOrDefault() is not MarkerSeparatorViewModel;

                foreach ((IMarker marker, SessionKey sessionKey) in markerGroup)
                {
                    
                    // A change of session inside a group also forces a separator, e.g. laps from
                    // session A then B give A-laps, separator, B-laps.
                    if (sessionKey != lastSessionKey) {
                        pendingSeparator = true;
                    }

                    MarkerViewModel markerViewModel = FindMarkers(m => m.MarkerGuid == marker.MarkerGuid).FirstOrDefault();
                    if (markerViewModel != null)
                    {
                        markerViewModel.Update(marker);
                    }else {
                        // Session may be null when no controller has this key.
                        ISessionController session = compositeSession.SessionControllers.FirstOrDefault(s => s.Key == sessionKey);
                        InsertNewLapMarker(compositeSession, session, lastMarkerGuid, pendingSeparator, marker);
                    }
                    lastSessionKey = sessionKey;
                    lastMarkerGuid = marker.MarkerGuid;
                    // Cleared after each marker, so only the first marker of a group or session
                    // run gets a separator, and only on the insert path.
                    pendingSeparator = false;
                }
            }

            // We need to remove any markers that are removed.
            foreach(Guid marker in Markers.Where(m => !m.IsRangeSelector() && m.Label != Properties.Resources.SeparatorTitle)
                .Select(m => m.MarkerGuid).Except(
                    markers.Select(m => m.Item1.MarkerGuid)).ToList()) {

                // Single throws unless exactly one non-range-selector view model has this guid.
                MarkerViewModel markerViewModel = FindMarkers(m => m.MarkerGuid == marker).Single();
                markerViewModel.Dispose();
                Markers.Remove(markerViewModel);
            }

            RemoveUnnecessarySeparators();

            FindMarkerForFastestLapInCompositeSession();
        }

        /// <summary>
        /// Drops a leading separator, every separator directly after another, and one trailing
        /// separator.
        /// </summary>
        private void RemoveUnnecessarySeparators()
        {
            if (!Markers.Any())
            {
                return;
            }

            // Remove the ones at the start
            List<MarkerViewModel> toRemove = [];
            int start = 0;
            MarkerViewModel previous = Markers[start];
            if (previous is MarkerSeparatorViewModel separator)
            {
                toRemove.Add(separator);
                // The post-increment reads index 0, so previous stays the removed separator; [Sep,
                // Sep, Lap] thus loses both separators.
                previous = Markers[start++];
            }

            for (int i = start; i < Markers.Count; i++)
            {
                MarkerViewModel current = Markers[i];
                if (current is MarkerSeparatorViewModel && previous is MarkerSeparatorViewModel)
                {
                    toRemove.Add(current);
                }else
                {
                    previous = current;
                }
            }

            // Removal is deferred so the index loop above isn't disturbed.
            foreach (MarkerViewModel r in toRemove)
            {
                r.Dispose();
                Markers.Remove(r);
            }

            // Remove ones at the end.
            MarkerViewModel  lastMarkerInCollection = Markers.Last();
            if (lastMarkerInCollection is MarkerSeparatorViewModel)
            {
                lastMarkerInCollection.Dispose();
                Markers.Remove(lastMarkerInCollection);
            }
        }

        /// <summary>
        /// Each session's lap markers can carry the flag; only the one with the smallest LapTime
        /// keeps it. Example: 1:31.2 and 1:30.8 leaves just the second flagged; ties keep the
        /// earlier item, as OrderBy is stable.
        /// </summary>
        private void FindMarkerForFastestLapInCompositeSession()
        {
            List<LapMarkerViewModel> fastestLaps = Markers.OfType<LapMarkerViewModel>().Where(m => m.IsFastestLap).ToList();
            LapMarkerViewModel first = fastestLaps.OrderBy(m => m.LapTime).FirstOrDefault();
            foreach (var marker in fastestLaps)
            {
                marker.IsFastestLap = marker==first;
            }
        }

        /// <summary>
        /// Inserts after the marker with lastMarkerGuid, or at the end if that guid is null or not
        /// found. Example: last marker at index 4 with a pending separator puts the separator at 5
        /// and the new marker at 6.
        /// </summary>
        private void InsertNewLapMarker(ICompositeSessionController compositeSession, ISessionController session, Guid? lastMarkerGuid, bool pendingSeparator, IMarker marker)
        {
            int lastIndex = lastMarkerGuid == null ? -1 : this.FindIndexOfMarker((Guid) lastMarkerGuid);
            if (lastIndex == -1)
            {
                lastIndex = Markers.Count - 1;
            }

            if (pendingSeparator)
            {
                this.Markers.Insert(lastIndex + 1, MarkerViewModelFactory.CreateMarkerSeparatorViewModel());
                lastIndex++;
            }
            this.Markers.Insert(lastIndex + 1, lapMarkerViewModelFactory.Create(compositeSession, session, marker));
        }

        private bool AreRangeSelectorMarkersPresent()
        {
            return Markers.Any(m => m.IsRangeSelector());
        }

        private void RemoveRangeSelectorAndNonLapMarkers()
        {
            // Removes range selectors and custom markers; if the selected one goes, selection is
            // rebuilt from its start timestamp, or 0 when it has none.
            List<MarkerViewModel> markers = Markers.Where(m => m.IsRangeSelector() || m.IsCustomMarker()).ToList();
            bool removedSelectedLap = false;
            long time = 0;
            foreach (MarkerViewModel marker in markers)
            {
                if (SelectedMarker == marker)
                {
                    removedSelectedLap = true;
                    time = SelectedMarker.StartTimestamp ?? 0;
                }
                Markers.Remove(marker);
                marker.Dispose();
            }

            if (removedSelectedLap)
            {
                // selectedMarker still refers to the removed view model here, so its
                // CompositeSession feeds the range-selector lookup.
                this.SetLapMarkerSelectionFromPoint(time);
            }
        }

        private void CreateOrUpdateRangeSelectors(ICompositeSessionController compositeSession, IImmutableList<(IMarker,SessionKey)> markers)
        {
            // Selectors are built only when none exist and there is at least one marker. Each
            // insert goes to index 0, so the final order is the reverse of the calls.
            if (!AreRangeSelectorMarkersPresent() && Enumerable.Any(markers))
            {
                this.Markers.Insert(0, MarkerViewModelFactory.CreateMarkerSeparatorViewModel());
                this.Markers.Insert(0,
                    LapMarkerViewModelFactory.CreateAllTimedLapsMarkerViewModel(compositeSession));
                this.Markers.Insert(0,
                    LapMarkerViewModelFactory.CreateAllLapsMarkerViewModel(compositeSession));
                IMarker fastestLapMarker = GetFastestLapMarker(markers) ?? Enumerable.First(markers, m=>m.Item1!=null).Item1;

                if (fastestLapMarker != null)
                {
                    MarkerViewModel fastestLapMarkerViewModel =
                        lapMarkerViewModelFactory.CreateFastestLapMarkerViewModel(compositeSession, fastestLapMarker.StartTimestamp, fastestLapMarker.EndTimestamp);
                    this.Markers.Insert(0, fastestLapMarkerViewModel);
                }
            }else {
                MarkerViewModel? fastestLapMarkerViewModel = Markers.FirstOrDefault(m => m is FastestLapMarkerViewModel);
                IMarker fastestLapMarker = GetFastestLapMarker(markers);

                // The fastest-lap selector only follows a change of fastest lap; if none exists
                // this branch does not create one.
                if (fastestLapMarkerViewModel != null && fastestLapMarker != null && fastestLapMarkerViewModel.MarkerGuid != fastestLapMarker.MarkerGuid)
                {
                    fastestLapMarkerViewModel.Update(fastestLapMarker);
                }
            }
        }

        /// <summary>
        /// Custom markers are rebuilt from scratch each sync, grouped by session and ordered by
        /// start time.
        /// </summary>
        private void InsertOrUpdateCustomMarkers(ICompositeSessionController compositeSession, IImmutableList<(IMarker,SessionKey)> markers)
        {
            // remove all first.
            foreach (MarkerViewModel markerViewModel in Markers.Where(m => m.IsCustomMarker()).ToList())
            {
                markerViewModel.Dispose();
                Markers.Remove(markerViewModel);
            }
            
            foreach (IGrouping<SessionKey, (IMarker,SessionKey)> markerGroup in markers.Where(m => m.Item1.IsCustomMarker()).OrderBy(m => m.Item1.StartTimestamp).GroupBy(s => s.Item2))
            {
                ISessionController controller =
                    compositeSession.SessionControllers.FirstOrDefault(s => s.Key == markerGroup.Key);
                MarkerViewModel? lastMarker = Markers.FirstOrDefault(m =>
                    !m.IsRangeSelector() && !m.IsSeparator() && !m.IsCustomMarker());

                // Each group goes just before the first ordinary marker, or at the end if none.
                // Example: index 5: separator at 5, first marker at 5 pushes it to 6, next at 6,
                // giving m1, m2, separator. Later groups land after earlier ones' separators.
                int index = lastMarker == null ? Markers.Count : FindIndexOfMarker(lastMarker.MarkerGuid);

                this.Markers.Insert(index, MarkerViewModelFactory.CreateMarkerSeparatorViewModel());

                foreach ((IMarker marker, SessionKey _) in markerGroup)
                {
                    this.Markers.Insert(index,
                        lapMarkerViewModelFactory.Create(compositeSession, controller, marker));
                    index++;
                }
            }
        }

        /// <summary>
        /// First marker flagged fastest across all sessions, in list order.
        /// </summary>
        private static IMarker GetFastestLapMarker(IImmutableList<(IMarker,SessionKey)> markers)
        {
            return markers.Select(m=>m.Item1).FirstOrDefault(m => m.IsFastestLap());
        }

        /// <summary>
        /// Every lookup through here skips range selectors.
        /// </summary>
        private IEnumerable<MarkerViewModel> FindMarkers(Func<MarkerViewModel, bool> predicate)
        {
            return Markers.Where(m => !m.IsRangeSelector() && predicate(m));
        }

        /// <summary>
        /// Selection is written to the field, so OnSelected and SelectedMarkerChanged are not
        /// raised and the initial-set flag is untouched.
        /// </summary>
        public void SetLapMarkerSelectionFromPoint(long point)
        {
            string currentRangeSelectorName = CompositeSessionHelper.CurrentRangeSelectorSelected(SelectedMarker?.CompositeSession, point);

            if (currentRangeSelectorName != null)
            {
                // Single throws unless exactly one selectable marker carries the returned label.
                this.selectedMarker = Markers.Single(m => m.IsSelectable && m.Label == currentRangeSelectorName);
                this.NotifyPropertyChanged(nameof(SelectedMarker));
                return;
            }

            // We want an exact match first; then we go for the smallest range, so that markers within ranges can be selected.
            MarkerViewModel newSelectedMarker = FindMarkers(s => s.IsSelectable && s.IsPointExactMatch(point)).FirstOrDefault() ??
                                                 FindMarkers(s => s.IsSelectable && !s.IsCustomMarker() && s.IsPointInRange(point)).MinBy(s=>s.Range());

            // May be null when no selectable marker contains the point; custom markers are chosen
            // only by exact match.
            this.selectedMarker = newSelectedMarker;
            this.NotifyPropertyChanged(nameof(SelectedMarker));
        }

        /// <summary>
        /// Fastest-lap selectors are skipped because Update can give them the guid of a lap marker.
        /// </summary>
        private int FindIndexOfMarker(Guid markerMarkerGuid)
        {
            for (int i = 0; i < Markers.Count; i++)
            {
                if (Markers[i].MarkerGuid == markerMarkerGuid && Markers[i] is not FastestLapMarkerViewModel)
                {
                    return i;
                }
            }

            return -1;
        }

        protected override void OnDisposeManagedResources()
        {
            DisposeMarkers();
            base.OnDisposeManagedResources();
        }

        private void DisposeMarkers()
        {
            foreach (MarkerViewModel marker in Markers)
            {
                marker.Dispose();
            }
        }
    }
}
