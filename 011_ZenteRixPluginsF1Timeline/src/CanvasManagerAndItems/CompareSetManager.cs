/*
 * Lays out a stack of compare-set items on a single WPF canvas for a timeline, each set drawn in
 * its own child canvas, and keeps their order, vertical positions, total height and a shared
 * session-details width up to date. Callers find a set by its identifier (or, for marker work, by
 * set number) and forward changes to it; structural changes then trigger a relayout and width
 * re-measure. Every method that touches the list of items holds one lock object, and layout
 * rebuilds the main canvas children from scratch each time. A collapse signal from the signal bus
 * runs the same relayout path and then raises an event for listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.F1Timeline.Helpers;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.Signals;
using ZenteRix.Plugins.F1Timeline.ViewModel;

namespace ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems
{
    internal class CompareSetManager
    {
        #region Structs

        /// <summary>
        /// One row per session name in a set, flattened across all sets so the widest visible
        /// session name can be found in a single pass.
        /// </summary>
        private struct SetAndSessionDetails
        {
            public bool SetIsOnTimeline;
            public bool SetContainsMultipleSessions;
            public string SessionName;
            public bool SessionIsOnTimeline;
        }
        #endregion Structs

        #region Constants

        /// <summary>
        /// Vertical gap added once, above the first visible set only, by both the layout and the
        /// height calculation.
        /// </summary>
        private const double UiHeightSpacingBeforeFirstCompositeSession = 4.0;
        /// <summary>
        /// Gap added beneath every visible set, including the last, so it also counts toward the
        /// total canvas height.
        /// </summary>
        private const double UiHeightSpacingBetweenCompareSets = 6.0;
        /// <summary>
        /// Extra width reserved for the colour icon, added to a session's required width only when
        /// its set holds more than one session.
        /// </summary>
        private const int UiSessionColourIconRegionWidth = 30;
        /// <summary>
        /// Left offset given to every set canvas placed on the main canvas.
        /// </summary>
        private const double UiLeftPaddingForCompareSets = 6.0;
        /// <summary>
        /// Added to every measured session name width to leave room for the close icon.
        /// </summary>
        private const int UiSessionCloseIconPadding = 12;
        #endregion Constants

        #region Fields

        private readonly Canvas canvasMain;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly ITimelineViewModelServices timelineServices;

        /// <summary>
        /// Cached total height, written by the layout and height methods and returned by GetHeight;
        /// zero when no list items exist.
        /// </summary>
        private double canvasHeight;
        /// <summary>
        /// Last width given to SetCanvasWidth; new sets are created with it, so sets added before
        /// any width arrives start at zero.
        /// </summary>
        private double canvasWidth;
        /// <summary>
        /// Reassigned (not mutated) on each relayout with a sorted copy, so code must read this
        /// field afresh rather than hold an earlier reference.
        /// </summary>
        private List<ICompareSetItem> compareSetItems;
        /// <summary>
        /// Guards the item list and the main canvas children. C# locks are re-entrant on one
        /// thread, so the public methods can call relayout and height methods that lock the same
        /// object again.
        /// </summary>
        private readonly object lockCanvasItems = new object();
        #endregion Fields

        /// <summary>
        /// Builds an empty manager: creates the main canvas, hooks mouse-leave to clear selections,
        /// and subscribes to collapse signals before any set is added.
        /// </summary>
        public CompareSetManager(ITimelineViewModelServices timelineServices)
        {
            this.timelineServices = timelineServices;

            sessionService = timelineServices.SessionService;
            signalBus = timelineServices.SignalBus;

            this.compareSetItems = new List<ICompareSetItem>();
            canvasMain = new Canvas();
            canvasMain.MouseLeave += HandleCanvasMainMouseLeave;

            signalBus.Subscribe<CollapseSetOnTimeline>(HandleCollapseSetOnTimeline);
        }

        #region Events

        internal event EventHandler<CompareSetCollapsedEventArgs> CompareSetsCollapsed;
        #endregion Events

        /// <summary>
        /// Measures each session name in sets that are on the timeline, takes the largest required
        /// width and pushes it to every set, hidden ones included, so all session-detail columns
        /// line up. Example: a 100-wide name in a two-session set needs 100 + 12 + 30 = 142; if
        /// that is the largest, every set receives 142. With no visible sets, 0 is pushed. It takes
        /// no lock itself and is only called from inside locked blocks.
        /// </summary>
        internal void CalculateMaximumRequiredSessionDetailsWidthInCollection()
        {
            var allDetails = GetAllSetAndSessionDetails();

            var widthValue = 0.0;
            foreach (var tuple in allDetails)
            {
                // Hidden sets are skipped so their names cannot widen the shared column.
                if (tuple.SetIsOnTimeline)
                {
                    var requiredWidth =
                        StringSizeHelper.CalculateStringWidth(tuple.SessionName, false)
                        + UiSessionCloseIconPadding;

                    // if there are more than one session in the set add color icon width to the measure of required width
                    if (tuple.SetContainsMultipleSessions)
                    {
                        requiredWidth += UiSessionColourIconRegionWidth;
                    }

                    if (requiredWidth > widthValue)
                    {
                        widthValue = requiredWidth;
                    }
                }
            }

            // Applied to all items, not only visible ones, so a set that later becomes visible
            // already has the current width.
            foreach (var compareSetItem in compareSetItems)
            {
                compareSetItem.SetGlobalDetailsWidth(widthValue);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Handles the collapse signal: does nothing when the set is unknown, otherwise collapses
        /// it, relayouts, re-measures widths, then raises CompareSetsCollapsed with the set
        /// identifier. All of this, including the event handlers, runs while the lock is held.
        /// </summary>
        private void HandleCollapseSetOnTimeline(CollapseSetOnTimeline collapseSetOnTimeline)
        {
            lock (lockCanvasItems)
            {
                // See if we have a copy of the specified compare set
                var compareSetItem = FindCompareSetItem(collapseSetOnTimeline.SetGuid);
                if (compareSetItem == null)
                {
                    return;
                }

                compareSetItem.CollapseSetOnTimeline();
                // Relayout comes before the width re-measure so the positions and the stored
                // height reflect the collapsed set.
                ReorderAndPositionCompareSetItems();

                // need recalculating after set collapse so length of primary session is ignored
                CalculateMaximumRequiredSessionDetailsWidthInCollection();

                // Notify view models of the collapsed set
                var eventToSend = CompareSetsCollapsed;
                eventToSend?.Invoke(this,
                    new CompareSetCollapsedEventArgs(collapseSetOnTimeline.SetGuid));
            }
        }
        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Recomputes the total height with the same arithmetic as
        /// ReorderAndPositionCompareSetItems but without moving anything; the two must stay in step
        /// or GetHeight(true) will disagree with the laid-out canvas. Example: visible sets with 2
        /// and 1 containers give 4 + (36 + 6 + 6) = 52, then 52 + (18 + 4 + 6) = 80.
        /// </summary>
        private void CalculateRequiredCanvasHeight()
        {
            lock (lockCanvasItems)
            {
                var newHeight = 0.0;
                if (compareSetItems.Count == 0)
                {
                    canvasHeight = 0;
                    return;
                }

                foreach (var compareSetItem in compareSetItems)
                {
                    if (compareSetItem.SetIsOnTimeLine)
                    {
                        var compositeSessionContainerCount = compareSetItem.GetCompositeSessionContainerCount();
                        // Visible sets with no containers take no space at all, not even the
                        // between-set gap.
                        if (compositeSessionContainerCount <= 0)
                        {
                            continue;
                        }

                        // Add in the spacing at the start of the UI
                        if (newHeight == 0)
                        {
                            newHeight += UiHeightSpacingBeforeFirstCompositeSession;
                        }

                        // Add in the height required for one row of composite session information.
                        newHeight += compositeSessionContainerCount * 18.0;

                        // Add in the bottom spacing beneath each row
                        newHeight += ((compositeSessionContainerCount + 1) * 2.0);

                        // Add in the spacing beneath the compare set
                        newHeight += UiHeightSpacingBetweenCompareSets;
                    }
                }

                canvasHeight = newHeight;
            }
        }

        /// <summary>
        /// Linear search by identifier; returns null when the list is null or no set matches. It
        /// takes no lock, so callers hold it already.
        /// </summary>
        private ICompareSetItem? FindCompareSetItem(CompositeSessionContainerIdentifier compareSetId)
        {
            if (compareSetItems == null)
            {
                return null;
            }

            foreach (var cpSet in compareSetItems)
            {
                if (cpSet.SetGuid == compareSetId)
                {
                    return cpSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Flattens every set, visible or not, into one details row per session name, marking each
        /// row with the set's visibility and whether the set holds more than one name. A set with
        /// no names contributes no rows.
        /// </summary>
        private IEnumerable<SetAndSessionDetails> GetAllSetAndSessionDetails()
        {
            var detailsCollection = new List<SetAndSessionDetails>();
            foreach (var compareSet in compareSetItems)
            {
                var compositeSessionDetails = compareSet.GetCompositeSessionNameDetails();

                var setContainsMultipleSessions = false;
                if (compositeSessionDetails.Count > 1)
                {
                    setContainsMultipleSessions = true;
                }

                foreach (var nextCompositeSessionDetail in compositeSessionDetails)
                {
                    var details = new SetAndSessionDetails
                    {
                        SetIsOnTimeline = compareSet.SetIsOnTimeLine,
                        SetContainsMultipleSessions = setContainsMultipleSessions,
                        SessionName = nextCompositeSessionDetail,
                        SessionIsOnTimeline = true // currently there is no way to hide a session
                    };

                    detailsCollection.Add(details);
                }
            }

            return detailsCollection;
        }

        /// <summary>
        /// Clears the selected timebase rectangle in every set when the pointer leaves the main
        /// canvas.
        /// </summary>
        private void HandleCanvasMainMouseLeave(object sender, MouseEventArgs e)
        {
            lock (lockCanvasItems)
            {
                foreach (var compareSet in compareSetItems)
                {
                    compareSet.ClearSelectedTimebaseRectangle();
                }
            }
        }

        /// <summary>
        /// Rebuilds the main canvas: removes all children, sorts the items by set number, then
        /// stacks each visible set with at least one container top to bottom and stores the final
        /// top as the canvas height. Hidden or empty sets stay in the list but are not on the
        /// canvas.
        /// </summary>
        private void ReorderAndPositionCompareSetItems()
        {
            lock (lockCanvasItems)
            {
                // Children are cleared first so sets that are now hidden or removed do not stay on
                // screen.
                canvasMain.Children.Clear();

                if (compareSetItems.Count == 0)
                {
                    canvasHeight = 0;
                    return;
                }

                // Reorder the compare sets.
                compareSetItems =
                    compareSetItems.OrderBy(p => p.SetNumber).ToList();

                var currentTop = 0.0;
                foreach (var compareSet in compareSetItems)
                {
                    if (compareSet.SetIsOnTimeLine)
                    {
                        var compositeSessionContainerCount = compareSet.GetCompositeSessionContainerCount();
                        if (compositeSessionContainerCount <= 0)
                        {
                            continue;
                        }

                        // Add in the initial spacing if required.
                        if (currentTop == 0)
                        {
                            currentTop += UiHeightSpacingBeforeFirstCompositeSession;
                        }

                        // Instruct the compare set to set the location within the canvas for it to occupy
                        var compareSetCanvas = compareSet.GetCanvas();
                        Canvas.SetLeft(compareSetCanvas, UiLeftPaddingForCompareSets);
                        Canvas.SetTop(compareSetCanvas, currentTop);
                        canvasMain.Children.Add(compareSetCanvas);

                        // Add in the height of each composite session.
                        currentTop += compositeSessionContainerCount * 18.0;

                        // Add in the spacing beneath each row
                        currentTop += ((compositeSessionContainerCount + 1) * 2.0);

                        // Add in the bottom spacing beneath this compare set.
                        currentTop += UiHeightSpacingBetweenCompareSets;
                    }
                }

                canvasHeight = currentTop;
            }
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// With recalculate false, returns the height stored by the last layout or calculation
        /// without doing any work.
        /// </summary>
        public double GetHeight(bool recalculate)
        {
            if (recalculate)
            {
                CalculateRequiredCanvasHeight();
            }

            return canvasHeight;
        }

        public Canvas GetMainCanvas()
        {
            return canvasMain;
        }

        /// <summary>
        /// Forwards the container update to the matching set, then re-measures widths (a name or
        /// session count may have changed) and relayouts, since the container count drives vertical
        /// size. Unknown set identifiers are ignored.
        /// </summary>
        public void UpdateCompositeSessionContainer(CompositeSessionContainerIdentifier compareSetId,
            CompositeSessionIdentifier compositeSessionId, string sessionName, AtlasColor setColor, bool enabled)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compareSetId);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.UpdateCompositeSessionContainer(compositeSessionId, sessionName, setColor, enabled);
                CalculateMaximumRequiredSessionDetailsWidthInCollection();
                ReorderAndPositionCompareSetItems();
            }
        }

        /// <summary>
        /// Picks the compare mode to show for a set from the first session in the container whose
        /// identifier differs from the given session; if none exists, for example when the
        /// container holds only that session, the given session's own mode is used.
        /// </summary>
        public void RefreshCompareModeSelection(ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController compositeSessionController)
        {
            lock (lockCanvasItems)
            {
                var compareSetGuid = compositeSessionContainerController.InstanceIdentifier;
                var compareSetItem = compareSetItems.FirstOrDefault(item => item.SetGuid == compareSetGuid);
                

                if (compareSetItem == null)
                {
                    return;
                }

                var controllerInSession = compositeSessionContainerController.CompositeSessions.FirstOrDefault(
                                              controller => controller.InstanceIdentifier !=
                                                            compositeSessionController.InstanceIdentifier) ??
                                          compositeSessionController;

                var compareMode = controllerInSession.CompositeSessionModel.SessionCompareMode;

                compareSetItem.SetCompareMode(compositeSessionContainerController, compareMode);
            }
        }

        /// <summary>
        /// Applies an explicit compare mode to the set whose identifier matches the container
        /// controller; no relayout, as size does not change.
        /// </summary>
        public void UpdateCompareMode(ICompositeSessionContainerController compositeSessionContainerController, SessionCompareMode compareMode)
        {
            lock (lockCanvasItems)
            {
                var compareSetGuid = compositeSessionContainerController.InstanceIdentifier;
                var compareSetItem = compareSetItems.FirstOrDefault(item => item.SetGuid == compareSetGuid);

                if (compareSetItem == null)
                {
                    return;
                }

                compareSetItem.SetCompareMode(compositeSessionContainerController, compareMode);
            }
        }

        /// <summary>
        /// Passes the offset through to the matching set for the given session, which may be null;
        /// nothing happens when the set is unknown.
        /// </summary>
        public void UpdateSessionOffset(ICompositeSessionContainerController compositeSessionContainerController,
            ICompositeSessionController? compositeSessionController, double sessionOffset)
        {
            lock (lockCanvasItems)
            {
                var compareSetGuid = compositeSessionContainerController.InstanceIdentifier;
                var compareSetItem = compareSetItems.FirstOrDefault(item => item.SetGuid == compareSetGuid);

                if (compareSetItem == null)
                {
                    return;
                }

                compareSetItem.SetSessionOffset(compositeSessionController, sessionOffset);
            }
        }

        /// <summary>
        /// A new name can change the widest name across all sets, so every set's details width is
        /// re-measured after the rename.
        /// </summary>
        public void UpdateSessionName(CompositeSessionContainerIdentifier compareSetId,
            CompositeSessionIdentifier compositeSessionId, string sessionName)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compareSetId);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.UpdateSessionName(compositeSessionId, sessionName);
                ReorderAndPositionCompareSetItems();

                // check if we need to perform a global update on session widths...if a session name has a different
                // width then we need to force all session names to be re-measured.
                CalculateMaximumRequiredSessionDetailsWidthInCollection();
            }
        }

        /// <summary>
        /// Looks up the set by the container controller's identifier and passes on the session's
        /// identifier and current enabled flag.
        /// </summary>
        public void UpdateEnabledState(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compositeSessionContainerController.InstanceIdentifier);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.UpdateEnabledState(compositeSessionController.InstanceIdentifier,
                    compositeSessionController.Enabled);
            }
        }

        /// <summary>
        /// After removing the container, sends a DragSessionOffsetEnd signal for the set, then
        /// relayouts (the set is now shorter) and re-measures widths (the removed name may have
        /// been the widest).
        /// </summary>
        public void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compareSetId,
            CompositeSessionIdentifier compositeSessionId)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compareSetId);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.RemoveCompositeSessionContainer(compositeSessionId);
                signalBus.Send(new DragSessionOffsetEnd(compareSetId));
                ReorderAndPositionCompareSetItems();
                CalculateMaximumRequiredSessionDetailsWidthInCollection();
            }
        }

        /// <summary>
        /// Forwards the icon colour to the matching set; layout and width are unaffected, so no
        /// relayout follows.
        /// </summary>
        public void SetSessionIconColour(CompositeSessionContainerIdentifier compareSetId,
            CompositeSessionIdentifier compositeSessionId, Color sessionIconColor)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compareSetId);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.SetSessionIconColour(compositeSessionId, sessionIconColor);
            }
        }

        /// <summary>
        /// Forwards cursor position and visibility for one session to the matching set; unknown
        /// sets are ignored.
        /// </summary>
        public void SetTimebasePointDetails(CompositeSessionContainerIdentifier compareSetId, CompositeSessionIdentifier compositeSessionId,
            double cursorStartPercentage, long point, bool showCursor)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compareSetId);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.SetTimebasePointDetails(compositeSessionId, cursorStartPercentage, point,
                    showCursor);
            }
        }

        /// <summary>
        /// Forwards the lap start positions, fastest lap index, timebase range and cursor details
        /// for one session to the matching set in a single call.
        /// </summary>
        public void SetTimebaseDetailsWithLaps(CompositeSessionContainerIdentifier compareSetId, CompositeSessionIdentifier compositeSessionId,
            List<LapPercentualInfo> lapStartPercentages, int fastestLapIndex, double timebaseStartPercentage, double timebaseEndPercentage,
            double cursorStartPercentage, long point, bool showCursor)
        {
            lock (lockCanvasItems)
            {
                var foundCompareSetItem = FindCompareSetItem(compareSetId);
                if (foundCompareSetItem == null)
                {
                    return;
                }

                foundCompareSetItem.SetTimebaseDetailsWithLaps(compositeSessionId, lapStartPercentages, fastestLapIndex,
                    timebaseStartPercentage, timebaseEndPercentage, cursorStartPercentage, point, showCursor);
            }
        }

        /// <summary>
        /// Finds the set by set number rather than identifier: the first set whose number equals
        /// the controller's. When there is no match the call does nothing.
        /// </summary>
        public void SynchroniseMarkers(ICompositeSessionController? compositeSessionController)
        {
            lock (lockCanvasItems)
            {
                var primarySetItem = compareSetItems.FirstOrDefault(x => x.SetNumber == compositeSessionController?.SetNumber);

                if (primarySetItem == null)
                {
                    return;
                }

                primarySetItem.SynchroniseMarkers();
            }
        }

        /// <summary>
        /// Creates the set with the current canvas width, adds it, then relayouts so it is sorted
        /// into place and re-measures widths so its names count. Duplicate identifiers are not
        /// checked; a later lookup by identifier finds the first one in sorted order.
        /// </summary>
        public void AddNewCompareSet(CompositeSessionContainerIdentifier compareSetId, int setNumber, AtlasColor setColour, bool isOnTimeLine)
        {
            lock (lockCanvasItems)
            {
                var newCompareSetItem = new CompareSetItem(compareSetId, setNumber, setColour, canvasWidth, isOnTimeLine, timelineServices);
                compareSetItems.Add(newCompareSetItem);
                ReorderAndPositionCompareSetItems();
                CalculateMaximumRequiredSessionDetailsWidthInCollection();
            }
        }

        /// <summary>
        /// Returns true as soon as any session-service container has no matching set here, or has a
        /// matching set whose container count differs from its session count (when that count is
        /// available). Sets here with no container in the service do not trigger a resync, and an
        /// empty service returns false.
        /// </summary>
        public bool IsFullSynchronisationRequired()
        {
            lock (lockCanvasItems)
            {
                var fixSessionSetListRequired = false;

                foreach (var compositeSessionContainerController in sessionService.CompositeSessionContainerControllers)
                {
                    var existingSetFound = false;
                    foreach (var compareSetItem in compareSetItems)
                    {
                        if (compareSetItem.SetGuid == compositeSessionContainerController.InstanceIdentifier)
                        {
                            existingSetFound = true;
                            if (compositeSessionContainerController.CompositeSessions != null &&
                                compareSetItem.GetCompositeSessionContainerCount() !=
                                compositeSessionContainerController.CompositeSessions.Count)
                            {
                                // number of sessions are not synchronised so mark the sets list as requiring updating
                                fixSessionSetListRequired = true;
                                // Break leaves only the inner loop; the check just below then
                                // returns true.
                                break;
                            }
                        }
                    }

                    // If the set was not already in the timeline then we must perform an update
                    if (!existingSetFound || fixSessionSetListRequired)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Asks every set, visible or hidden, to redraw its displayed offset.
        /// </summary>
        public void RefreshDisplayedOffset()
        {
            lock (lockCanvasItems)
            {
                foreach (var compareSet in compareSetItems)
                {
                    compareSet.RefreshDisplayedOffset();
                }
            }
        }

        /// <summary>
        /// Removes the first set with the identifier, disposes it and relayouts. The width
        /// re-measure runs even when nothing was found.
        /// </summary>
        public void RemoveCompareSet(CompositeSessionContainerIdentifier compareSetId)
        {
            lock (lockCanvasItems)
            {
                // Attempt to find the compare set
                var compareSetIndex = compareSetItems.FindIndex(p => p.SetGuid == compareSetId);
                if (compareSetIndex != -1)
                {
                    // Remove the item and dispose of it.
                    var compareSetItem = compareSetItems[compareSetIndex];
                    compareSetItems.RemoveAt(compareSetIndex);
                    compareSetItem.Dispose();

                    ReorderAndPositionCompareSetItems();
                }

                // Recalculate maximum details width in composite
                CalculateMaximumRequiredSessionDetailsWidthInCollection();
            }
        }

        /// <summary>
        /// Passes the session details to the first set with the identifier; no relayout or width
        /// change follows.
        /// </summary>
        public void SetCompositeSessionDetails(CompositeSessionContainerIdentifier compareSetId, ICompositeSessionController compositeSession)
        {
            lock (lockCanvasItems)
            {
                // Attempt to find the compare set
                var compareSetIndex = compareSetItems.FindIndex(p => p.SetGuid == compareSetId);
                if (compareSetIndex != -1)
                {
                    compareSetItems[compareSetIndex].SetCompositeSessionDetails(compositeSession);
                }
            }
        }

        /// <summary>
        /// The stored width is updated before the lock so sets created afterwards use it; existing
        /// sets are resized under the lock.
        /// </summary>
        public void SetCanvasWidth(double newWidth)
        {
            canvasWidth = newWidth;

            lock (lockCanvasItems)
            {
                foreach (var compareSet in compareSetItems)
                {
                    compareSet.SetCanvasWidth(newWidth);
                }
            }
        }

        /// <summary>
        /// Changes the number only when it differs, then writes the item back and relayouts,
        /// because set numbers decide vertical order.
        /// </summary>
        public void UpdateCompareSetNumber(CompositeSessionContainerIdentifier compareSetId, int newSetNumber)
        {
            lock (lockCanvasItems)
            {
                var compareSetIndex = compareSetItems.FindIndex(p => p.SetGuid == compareSetId);
                if (compareSetIndex != -1 && compareSetItems[compareSetIndex].SetNumber != newSetNumber)
                {
                    var item = compareSetItems[compareSetIndex];
                    item.SetNumber = newSetNumber;
                    compareSetItems[compareSetIndex] = item;

                    ReorderAndPositionCompareSetItems();
                }
            }
        }

        /// <summary>
        /// Writes the new colour and stores the item back at the same index; order and size are
        /// unaffected, so there is no relayout.
        /// </summary>
        public void UpdateCompareSetColour(CompositeSessionContainerIdentifier compareSetId, AtlasColor newSetColor)
        {
            lock (lockCanvasItems)
            {
                var compareSetIndex = compareSetItems.FindIndex(p => p.SetGuid == compareSetId);
                if (compareSetIndex != -1)
                {
                    var item = compareSetItems[compareSetIndex];
                    item.SetColour = newSetColor;
                    compareSetItems[compareSetIndex] = item;
                }
            }
        }

        /// <summary>
        /// Changes visibility, writes the item back, then relayouts, since hidden sets are left off
        /// the canvas, and re-measures widths, since hidden sets are ignored when measuring.
        /// </summary>
        public void UpdateCompareSetVisibility(CompositeSessionContainerIdentifier compareSetId, bool isOnTimeline)
        {
            lock (lockCanvasItems)
            {
                var compareSetIndex = compareSetItems.FindIndex(p => p.SetGuid == compareSetId);
                if (compareSetIndex != -1)
                {
                    var item = compareSetItems[compareSetIndex];
                    item.SetIsOnTimeLine = isOnTimeline;
                    compareSetItems[compareSetIndex] = item;

                    ReorderAndPositionCompareSetItems();

                    // possible that a previously blank set is being shown which could increase the width of the physical set
                    CalculateMaximumRequiredSessionDetailsWidthInCollection();

                }
            }
        }

        /// <summary>
        /// Matches the set by set number as SynchroniseMarkers does, resets its primary index from
        /// the given session, then relayouts so position and stored height match the set's current
        /// rows.
        /// </summary>
        public void ResetPrimarySessionIndex(ICompositeSessionController compositeSessionController)
        {
            lock (lockCanvasItems)
            {
                var primarySetItem = compareSetItems.FirstOrDefault(x => x.SetNumber == compositeSessionController?.SetNumber);

                if (primarySetItem == null)
                {
                    return;
                }

                primarySetItem.ResetPrimaryIndex(compositeSessionController);
                ReorderAndPositionCompareSetItems();
            }
        }

        #endregion Public Methods
    }
}
