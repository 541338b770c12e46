/*
 * Draws one compare set as a row on the timeline: a black WPF canvas holding a collapse toggle,
 * the set icon, the set number, a silver details strip and a grey timeline background, with one
 * child canvas per composite session item stacked on top. Items are created through the factory in
 * timelineServices and kept in compositeSessionItems, whose order decides each item's vertical
 * slot. Most public setters find an item by CompositeSessionId and forward the call to it. Adding,
 * removing, collapsing and reordering items end by recalculating the set height and widths.
 * Compare-mode changes raised by the view model are passed on to the set compare service until
 * disposal.
 */
namespace ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems
{
    using Api.Core;
    using Api.Core.Sessions;
    using Api.Core.Signals;
    using Api.Core.System;
    using Api.Data.Sessions;
    using Api.Presentation;
    using Api.Presentation.Extensions;
    using Api.Signals;
    using Autofac;
    using ZenteRix.Plugins.F1Timeline.Interfaces;
    using ZenteRix.Plugins.F1Timeline.ViewModel;
    using ZenteRix.Plugins.F1Timeline.Signals;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;

    /// <summary>
    /// The timeline manager holds one of these per loaded compare set. The set keeps its own canvas
    /// and passes layout and selection updates on to its composite session items.
    /// </summary>
    internal class CompareSetItem : DisposableBase, ICompareSetItem
    {
        #region Properties
        /// <summary>
        /// Regenerating the icon here reads imageSetIcon, so it has to exist first; the constructor
        /// calls InitialiseUiElements before assigning this property.
        /// </summary>
        public AtlasColor SetColour
        {
            get => setColour;
            set
            {
                setColour = value;
                imageSetIcon.Source = IconGenerator.CreateSessionTagIcon(setColour);
            }
        }

        public CompositeSessionContainerIdentifier SetGuid { get; set; }

        /// <summary>
        /// The number becomes the canvas Uid, the visible text and the suffix of each automation
        /// id. For example, set 3 gives "Canvas_CSCC_3" and "ImageSetIcon_CSCC_3".
        /// </summary>
        public int SetNumber
        {
            get => setNumber;
            set
            {
                setNumber = value;

                string text = setNumber.ToString();
                this.canvasCompareSetItem.Uid = text;
                this.textBlockSetNumber.Text = text;

                this.canvasCompareSetItem.SetValue(AutomationProperties.AutomationIdProperty, "Canvas_CSCC_" + text);
                this.imageSetIcon.SetValue(AutomationProperties.AutomationIdProperty, "ImageSetIcon_CSCC_" + text);
                this.textBlockSetNumber.SetValue(AutomationProperties.AutomationIdProperty, "TextBlockSetNumber_CSCC_" + text);
                this.rectSetDetailsLapDropDownAndShortcuts.SetValue(AutomationProperties.AutomationIdProperty, "RectSetNameAlias_CSCC_" + text);
            }
        }

        public bool SetIsOnTimeLine { get; set; }

        public ICompareSetItemViewModel ViewModel { get; }
        #endregion

        /// <summary>
        /// Order matters: the services and view model are captured, then the UI elements are built,
        /// and only then do the SetNumber and SetColour setters run, because those setters write
        /// into the elements. The item list starts empty, and items arrive later through
        /// UpdateCompositeSessionContainer.
        /// </summary>
        public CompareSetItem(CompositeSessionContainerIdentifier setId, int setNumber, AtlasColor setColour, double displayWidth, bool isOnTimeLine, ITimelineViewModelServices timelineServices)
        {
            this.timelineServices = timelineServices;
            sessionService = timelineServices.SessionService;
            setCompareService = timelineServices.SetCompareService;
            signalBus = timelineServices.SignalBus;
            ViewModel = timelineServices.CompareSetItemViewModelFactory.Create(setId, setCompareService);
            // This handler is detached again in OnDisposeManagedResources.
            ViewModel.SessionCompareModeChanged += OnSessionCompareModeChanged;

            this.displayWidth = displayWidth;
            InitialiseUiElements();
            SetGuid = setId;
            SetNumber = setNumber;
            SetColour = setColour;
            SetIsOnTimeLine = isOnTimeLine;

            compositeSessionItems = new List<ICompositeSessionItem>();
        }

        #region Public methods

        /// <summary>
        /// Moves the item that matches the given controller to the front and restacks the canvases.
        /// With zero or one item the order cannot change, so nothing is done.
        /// </summary>
        public void ResetPrimaryIndex(ICompositeSessionController compositeSessionController)
        {
            // No need to do anything when there is only one session
            if (compositeSessionItems.Count <= 1)
            {
                return;
            }

            UpdateCompositeSessionItems(compositeSessionController);

            // Update the containers to ensure the order is correct
            ResetCanvasContainers();
        }

        /// <summary>
        /// Toggles between collapsed and expanded. Collapsing keeps only the first item and removes
        /// and disposes the others. Expanding recreates any missing items from the set's container.
        /// If fewer than two items exist while expanded, it returns before isCollapsed or the icon
        /// change, so the state stays expanded. Example: three items collapse to one, and the next
        /// call adds the two missing ones back.
        /// </summary>
        public void CollapseSetOnTimeline()
        {
            if (!isCollapsed)
            {
                // Nothing to collapse when there is only one composite session
                if (compositeSessionItems.Count < 2)
                {
                    return;
                }

                // Clear out all composite sessions that are not the primary one
                ICompositeSessionItem firstItem = compositeSessionItems.First();
                // The ToList snapshot is required because RemoveCompositeSessionContainer removes
                // from compositeSessionItems; enumerating the live list while it changes would
                // throw InvalidOperationException. Items are matched by id, so any item sharing
                // the first item's id is kept.
                foreach (ICompositeSessionItem excessItem in compositeSessionItems
                                        .Where(csi => csi.CompositeSessionId != firstItem.CompositeSessionId)
                                        .ToList())
                {
                    RemoveCompositeSessionContainer(excessItem.CompositeSessionId);
                }
            }
            else
            {
                AddAllCompositeSessionItems();
            }

            // Update the containers to ensure the order is correct
            ResetCanvasContainers();

            isCollapsed = !isCollapsed;
            collapseIcon.Source = IconGenerator.CreateCollapseIcon(isCollapsed);
        }

        /// <summary>
        /// Finds this set's container by SetGuid and creates items only for sessions not already in
        /// the list, so expanding never duplicates an item. Each add re-sorts the list to the
        /// container's order.
        /// </summary>
        private void AddAllCompositeSessionItems()
        {
            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers
                .FirstOrDefault(cscc => cscc.InstanceIdentifier == SetGuid);

            if (compositeSessionContainer is null)
            {
                return;
            }

            foreach (ICompositeSessionController compositeSession in compositeSessionContainer.CompositeSessions)
            {
                if (!compositeSessionItems.Any(csi => csi.CompositeSessionId == compositeSession.InstanceIdentifier))
                {
                    AddCompositeSessionItemToCanvas(
                        compositeSession.InstanceIdentifier, 
                        compositeSession.Identifier, 
                        compositeSession.Color, 
                        compositeSession.Enabled);
                }
            }
        }

        /// <summary>
        /// Forwards to every item; an empty list does nothing.
        /// </summary>
        public void ClearSelectedTimebaseRectangle()
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                compositeSessionItem.ClearSelectedTimebaseRectangle();
            }
        }

        /// <summary>
        /// Forwards to every item so each one redraws its offset.
        /// </summary>
        public void RefreshDisplayedOffset()
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                compositeSessionItem.RefreshDisplayedOffset();
            }
        }

        /// <summary>
        /// An unknown id changes nothing. For a known id, the canvas child is found by comparing
        /// its Uid with the id's string form. Only children whose exact runtime type is Canvas are
        /// checked, and the scan does not stop early, so the last match wins. The list entry is
        /// removed and disposed even when no matching canvas child is found.
        /// </summary>
        public void RemoveCompositeSessionContainer(CompositeSessionIdentifier compositeSessionId)
        {
            // First find the index of the composite session on the canvas.
            int index = compositeSessionItems.FindIndex(p => p.CompositeSessionId == compositeSessionId);
            if (index != -1)
            {
                int i = 0;
                int positionOnCanvas = -1;
                for (; i < this.canvasCompareSetItem.Children.Count; i++)
                {
                    if (this.canvasCompareSetItem.Children[i].GetType() == typeof(Canvas))
                    {
                        Canvas foundCanvasToRemove = (Canvas)this.canvasCompareSetItem.Children[i];
                        if (foundCanvasToRemove.Uid != null && foundCanvasToRemove.Uid == compositeSessionId.ToString())
                        {
                            positionOnCanvas = i;
                        }
                    }
                }

                if (positionOnCanvas != -1)
                {
                    this.canvasCompareSetItem.Children.RemoveAt(positionOnCanvas);
                }

                ICompositeSessionItem itemToRemove = compositeSessionItems[index];
                compositeSessionItems.RemoveAt(index);
                itemToRemove.Dispose();

                // Recalculate the displayed height of the compare drop-down
                ResetCanvasContainers();
            }
        }

        /// <summary>
        /// Uses exact equality, unlike the Epsilon tolerance in SetGlobalDetailsWidth. Any
        /// different width triggers a full relayout.
        /// </summary>
        public void SetCanvasWidth(double newWidth)
        {
            if (newWidth == displayWidth)
            {
                return;
            }
            displayWidth = newWidth;
            RepositionAndResizeUiElements();
        }

        /// <summary>
        /// Passes the controller's fastest lap to the matching item. A controller whose id has no
        /// item here is ignored.
        /// </summary>
        public void SetCompositeSessionDetails(ICompositeSessionController compositeSession)
        {
            int foundIndex = compositeSessionItems.FindIndex((p => p.CompositeSessionId == compositeSession?.InstanceIdentifier));
            if (foundIndex == -1)
            {
                return;
            }
            compositeSessionItems[foundIndex].SetCompositeSessionDetails(compositeSession.GetFastestLap());
        }

        /// <summary>
        /// Nothing happens when the set has no items or no container. The service is keyed by the
        /// container's own id here, while OnSessionCompareModeChanged keys it by SetGuid.
        /// </summary>
        public void SetCompareMode(ICompositeSessionContainerController containerController, SessionCompareMode newCompareMode)
        {
            if (compositeSessionItems is null || compositeSessionItems.Count == 0 || containerController is null)
            {
                return;
            }

            setCompareService.SetCompareModeForSet(containerController.InstanceIdentifier, newCompareMode);
            ViewModel.SetSessionCompareModeSilently(newCompareMode);
        }

        /// <summary>
        /// Changes smaller than 0.01 are ignored. For example, 120.005 against a stored 120 leaves
        /// the layout untouched.
        /// </summary>
        public void SetGlobalDetailsWidth(double newWidth)
        {
            if (Math.Abs(newWidth - globalNameDisplayWidth) < Epsilon)
                return;

            globalNameDisplayWidth = newWidth;
            RepositionAndResizeUiElements();
        }

        /// <summary>
        /// Only the first item with the id is updated.
        /// </summary>
        public void SetSessionIconColour(CompositeSessionIdentifier compositeSessionIdentifier, Color sessionIconColour)
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                if (compositeSessionItem.CompositeSessionId == compositeSessionIdentifier)
                {
                    compositeSessionItem.SetSessionIconColour(sessionIconColour);
                    return;
                }
            }
        }

        /// <summary>
        /// Offsets are applied only to non-primary sessions; a primary controller is ignored. The
        /// ?. operators skip null entries and the case where no item matches.
        /// </summary>
        public void SetSessionOffset(ICompositeSessionController compositeSessionController, double newSessionOffset)
        {
            if (compositeSessionItems is null || compositeSessionItems.Count == 0 || compositeSessionController is null || compositeSessionController.IsPrimary)
            {
                return;
            }

            compositeSessionItems
                .FirstOrDefault(item => item?.CompositeSessionId == compositeSessionController.InstanceIdentifier)
                ?.UpdateSessionOffset(newSessionOffset);
        }

        /// <summary>
        /// The lap marker is set from the point before the cursor position, and only the first
        /// matching item is touched.
        /// </summary>
        public void SetTimebasePointDetails(CompositeSessionIdentifier compositeSessionIdentifier, double cursorStartPercentage, long point, bool showCursor)
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                if (compositeSessionItem.CompositeSessionId == compositeSessionIdentifier)
                {
                    compositeSessionItem.SetLapMarkerSelectionFromPoint(point);
                    compositeSessionItem.SetCursorStartPercentage(cursorStartPercentage, showCursor);
                    return;
                }
            }
        }

        /// <summary>
        /// Same as SetTimebasePointDetails, plus the selected timebase range, which is applied
        /// last.
        /// </summary>
        public void SetTimebaseDetails(CompositeSessionIdentifier compositeSessionIdentifier, double timebaseStartPercentage, double timebaseEndPercentage, double cursorStartPercentage, long point, bool showCursor)
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                if (compositeSessionItem.CompositeSessionId == compositeSessionIdentifier)
                {
                    compositeSessionItem.SetLapMarkerSelectionFromPoint(point);
                    compositeSessionItem.SetCursorStartPercentage(cursorStartPercentage, showCursor);
                    compositeSessionItem.SetSelectedTimebase(timebaseStartPercentage, timebaseEndPercentage);
                    return;
                }
            }
        }

        /// <summary>
        /// Markers are synchronised first. Then the lap marker and cursor are set, then the lap
        /// start list and fastest-lap index, and the selected timebase range is applied last.
        /// </summary>
        public void SetTimebaseDetailsWithLaps(CompositeSessionIdentifier compositeSessionIdentifier,
            List<LapPercentualInfo> lapStartPercentages, int fastestLapIndex, double timebaseStartPercentage, double timebaseEndPercentage, double cursorStartPercentage, long point, bool showCursor)
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                if (compositeSessionItem.CompositeSessionId == compositeSessionIdentifier)
                {
                    compositeSessionItem.SynchroniseMarkers();
                    compositeSessionItem.SetLapMarkerSelectionFromPoint(point);
                    compositeSessionItem.SetCursorStartPercentage(cursorStartPercentage, showCursor);
                    compositeSessionItem.SetLapStartPercentages(lapStartPercentages, fastestLapIndex);
                    compositeSessionItem.SetSelectedTimebase(timebaseStartPercentage, timebaseEndPercentage);
                    return;
                }
            }
        }

        /// <summary>
        /// Forwards to every item.
        /// </summary>
        public void SynchroniseMarkers()
        {
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                compositeSessionItem.SynchroniseMarkers();
            }
        }

        /// <summary>
        /// After a name change the set height and element widths are recomputed. An unknown id
        /// returns before any layout work.
        /// </summary>
        public void UpdateSessionName(CompositeSessionIdentifier compositeSessionIdentifier, string sessionName)
        {
            int foundIndex = compositeSessionItems.FindIndex((p => p.CompositeSessionId == compositeSessionIdentifier));
            if (foundIndex == -1)
            {
                return;
            }
            compositeSessionItems[foundIndex].SessionName = sessionName;

            CalculateRequiredRectangleHeightForSet();
            RepositionAndResizeUiElements();
        }

        /// <summary>
        /// The ?. operator makes an unknown id a no-op; the nullable flag is passed through
        /// unchanged.
        /// </summary>
        public void UpdateEnabledState(CompositeSessionIdentifier sessionIdentifier, bool? isEnabled)
            => compositeSessionItems.FirstOrDefault(s => s.CompositeSessionId == sessionIdentifier)?.UpdateEnabledState(isEnabled);

        #endregion

        #region Private methods

        /// <summary>
        /// An id that already has an item is added to that item again. Otherwise a new item and
        /// canvas are created. Either way the height and layout are then recalculated.
        /// </summary>
        public void UpdateCompositeSessionContainer(CompositeSessionIdentifier compositeSessionIdentifier, string sessionName, AtlasColor sessionColor, bool enabled)
        {
            int foundIndex = compositeSessionItems.FindIndex((p => p.CompositeSessionId == compositeSessionIdentifier));
            if (foundIndex != -1)
            {
                compositeSessionItems[foundIndex].AddCompositeSession(compositeSessionIdentifier);
            }
            else
            {
                AddCompositeSessionItemToCanvas(compositeSessionIdentifier, sessionName, sessionColor, enabled);
            }

            CalculateRequiredRectangleHeightForSet();
            RepositionAndResizeUiElements();
        }

        /// <summary>
        /// Children are drawn in the order added, so later elements paint over earlier ones, and
        /// session canvases added afterwards sit above the timeline background. The left margins 4,
        /// 20 and 36 place the collapse icon, set icon and number from left to right. The silver
        /// strip starts at the 52-wide details column.
        /// </summary>
        private void InitialiseUiElements()
        {
            canvasCompareSetItem = new Canvas
            {
                Background = Brushes.Black
            };

            compareSetDetailsBackground = new Rectangle
            {
                Fill = Brushes.Black,
                Width = UiCompareSetDetailsWidth,
                Name = "compareSetDetailsBackground"
            };
            // The background, set icon and number text share this handler, so a right click
            // anywhere in the details column opens the set menu.
            compareSetDetailsBackground.MouseDown += HandleCompareSetAreaMouseDown;
            canvasCompareSetItem.Children.Add(compareSetDetailsBackground);

            contextMenuSetIcon = new ContextMenu();
            // The menu is left empty here; HandleContextMenuSetIconOpened rebuilds its items every
            // time it opens.
            contextMenuSetIcon.Opened += HandleContextMenuSetIconOpened;

            collapseIcon = new Image
            {
                Margin = new Thickness(4, 3, 0, 0)
            };
            collapseIcon.MouseDown += HandleCollapseIconMouseDown;
            collapseIcon.Source = IconGenerator.CreateCollapseIcon(isCollapsed);
            canvasCompareSetItem.Children.Add(collapseIcon);

            imageSetIcon = new Image
            {
                Margin = new Thickness(20, 3, 0, 0)
            };
            imageSetIcon.MouseDown += HandleCompareSetAreaMouseDown;
            canvasCompareSetItem.Children.Add(imageSetIcon);

            textBlockSetNumber = new TextBlock
            {
                Foreground = new SolidColorBrush(Colors.Silver),
                Margin = new Thickness(36, 3, 0, 0)
            };
            textBlockSetNumber.MouseDown += HandleCompareSetAreaMouseDown;
            canvasCompareSetItem.Children.Add(textBlockSetNumber);

            rectSetDetailsLapDropDownAndShortcuts = new Rectangle
            {
                Fill = new SolidColorBrush(Colors.Silver),
                Margin = new Thickness(UiCompareSetDetailsWidth, 0, 0, 0)
            };
            canvasCompareSetItem.Children.Add(rectSetDetailsLapDropDownAndShortcuts);

            // The height of 22 holds only until RepositionAndResizeUiElements runs with a positive
            // background width; that method then sets the height to the canvas height.
            rectSessionTimelineBackground = new Rectangle
            {
                Height = 22,
                Fill = Brushes.DimGray,
                Name = "rectSessionTimelineBackground"
            };
            canvasCompareSetItem.Children.Add(rectSessionTimelineBackground);
        }

        /// <summary>
        /// Splits the list into the primary item and the rest, keeps the rest in their relative
        /// order, and puts the primary item first. For example, [A,B,C] with primary C becomes
        /// [C,A,B]. If the controller has no item, the list is left as it was.
        /// </summary>
        private void UpdateCompositeSessionItems(ICompositeSessionController compositeSessionController)
        {
            List<ICompositeSessionItem> reorderedItems = new List<ICompositeSessionItem>();
            ICompositeSessionItem? primaryItem = null;
            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                if (compositeSessionItem.CompositeSessionId == compositeSessionController.InstanceIdentifier)
                {
                    primaryItem = compositeSessionItem;
                }
                else
                {
                    reorderedItems.Add(compositeSessionItem);
                }
            }

            if (primaryItem == null)
            {
                return;
            }

            // The primary composite session goes to the front of the list
            primaryItem.UpdateEnabledState(compositeSessionController.Enabled);
            reorderedItems.Insert(0, primaryItem);
            compositeSessionItems.Clear();
            compositeSessionItems.AddRange(reorderedItems);
        }

        /// <summary>
        /// Creates the item through the factory, passing this set as its owner, then sets up its
        /// session, name, colour and enabled state. The item is added to the list and its canvas to
        /// this canvas. After sorting, every item's top is reset to index × 20. The set height is
        /// not recalculated here; the callers do that afterwards.
        /// </summary>
        private void AddCompositeSessionItemToCanvas(CompositeSessionIdentifier compositeSessionIdentifier, string sessionName, AtlasColor sessionColor, bool enabled)
        {
            ICompositeSessionItem compositeSessionItem = timelineServices.CompositeSessionItemFactory.Create(this, SetGuid, compositeSessionIdentifier, timelineServices);
            compositeSessionItem.AddCompositeSession(compositeSessionIdentifier);
            compositeSessionItem.SessionName = sessionName;
            compositeSessionItem.SetSessionIconColour(sessionColor.ToMediaColor());
            compositeSessionItem.UpdateEnabledState(enabled);
            compositeSessionItems.Add(compositeSessionItem);

            Canvas compositeSessionCanvas = compositeSessionItem.GetCanvas();
            Canvas.SetLeft(compositeSessionCanvas, 0);
            this.canvasCompareSetItem.Children.Add(compositeSessionCanvas);

            SortCompositeSessionItems();
            for (int i = 0; i < compositeSessionItems.Count; i++)
            {
                Canvas.SetTop(compositeSessionItems[i].GetCanvas(), i * UiHeightPerCompositeSessionItemWithSpacing);
            }
        }

        /// <summary>
        /// Precondition: the list holds at least one item, because the container is found through
        /// the first item. It is only called right after an add. Each item is moved to the index of
        /// its session in the container. Items the container does not know drift to the end.
        /// Example: items [B,A] with container [A,B]; at i=0, A is removed from index 1 and
        /// inserted at 0, giving [A,B].
        /// </summary>
        private void SortCompositeSessionItems()
        {
            List<ICompositeSessionItem> itemsForRearrange = new(compositeSessionItems);
            compositeSessionItems.Clear();

            ICompositeSessionContainerController compositeSessionContainer = itemsForRearrange[0].FindCompositeSessionContainerController();

            if (compositeSessionContainer is null)
            {
                compositeSessionItems.AddRange(itemsForRearrange);
                return;
            }

            // Re-add items in the same order as the composite session container (which keeps the primary composite session at the
            // beginning of the list)
            for (int i = 0; i < compositeSessionContainer.CompositeSessions.Count; i++)
            {
                var compositeSessionInstanceIdentifier = compositeSessionContainer.CompositeSessions[i].InstanceIdentifier;
                var foundItem = itemsForRearrange.FirstOrDefault(s => s.CompositeSessionId == compositeSessionInstanceIdentifier);
                if (foundItem != null && itemsForRearrange.IndexOf(foundItem) != i)
                {
                    itemsForRearrange.Remove(foundItem);
                    // The index is clamped because the list has one fewer entry after Remove, and
                    // inserting past its end would throw.
                    itemsForRearrange.Insert(Math.Min(i, itemsForRearrange.Count), foundItem);
                }
            }

            compositeSessionItems.AddRange(itemsForRearrange);
        }

        /// <summary>
        /// Restacks the item canvases by list order at tops 0, 20, 40 and so on, then recalculates
        /// the height and widths.
        /// </summary>
        private void ResetCanvasContainers()
        {
            int yPosition = 0;
            foreach (Canvas compositeSessionItem in compositeSessionItems.Select(compositeSessionItem => compositeSessionItem.GetCanvas()))
            {
                Canvas.SetTop(compositeSessionItem, yPosition * UiHeightPerCompositeSessionItemWithSpacing);
                Canvas.SetLeft(compositeSessionItem, 0);
                yPosition++;
            }

            CalculateRequiredRectangleHeightForSet();
            RepositionAndResizeUiElements();
        }

        /// <summary>
        /// The root canvas that the timeline manager places on its own surface.
        /// </summary>
        public Canvas GetCanvas() => canvasCompareSetItem;

        /// <summary>
        /// Counts items, not sessions in the container, so a collapsed set reports one.
        /// </summary>
        public int GetCompositeSessionContainerCount() => compositeSessionItems.Count;

        /// <summary>
        /// Names come back in the current display order.
        /// </summary>
        public List<string> GetCompositeSessionNameDetails()
        {
            return compositeSessionItems.Select(compositeSessionItem => compositeSessionItem.SessionName).ToList();
        }

        /// <summary>
        /// Height is n × 18 plus (n + 1) × 2 spacing. For 3 items this is 54 + 8 = 62. Because tops
        /// step by 20, item i covers 20i to 20i + 18. The canvas, details background and silver
        /// strip all share this height.
        /// </summary>
        private void CalculateRequiredRectangleHeightForSet()
        {
            int compositeSessionContainerCount = GetCompositeSessionContainerCount();
            parentRectangleHeight = compositeSessionContainerCount * UiHeightPerCompositeSessionItem;
            parentRectangleHeight += (compositeSessionContainerCount + 1) * UiSpacingBetweenCompositeSessionItem;
            canvasCompareSetItem.Height = parentRectangleHeight;
            compareSetDetailsBackground.Height = parentRectangleHeight;
            rectSetDetailsLapDropDownAndShortcuts.Height = parentRectangleHeight;
        }

        /// <summary>
        /// Example with displayWidth 1000 and globalNameDisplayWidth 200: the canvas is 1000 − 18 =
        /// 982, the silver strip is 982 − 52 = 930, the lap drop-down starts at 252, and the
        /// timeline background is 1000 − 200 − 248 = 552 wide with a left margin of 442. If the
        /// background width is zero or less, the method returns before the background and items are
        /// updated, so they keep their previous layout.
        /// </summary>
        private void RepositionAndResizeUiElements()
        {
            // Reset the canvas width
            this.canvasCompareSetItem.Width = this.displayWidth - UiPaddingCompareSetItemSides * 2;

            // Ensure the Session drop-downs are of a consistent width
            rectSetDetailsLapDropDownAndShortcuts.Width = canvasCompareSetItem.Width - rectSetDetailsLapDropDownAndShortcuts.Margin.Left;

            this.globalSessionLapsDropDownStartPosX = UiCompareSetDetailsWidth + globalNameDisplayWidth;

            // Get and set the Session timelines background width
            double sessionTimelineBackgroundWidth = displayWidth - globalNameDisplayWidth - UiSessionTimelinesBackgroundPadding;

            if (sessionTimelineBackgroundWidth <= 0)
            {
                return;
            }

            this.rectSessionTimelineBackground.Height = canvasCompareSetItem.Height;
            this.rectSessionTimelineBackground.Width = sessionTimelineBackgroundWidth;

            // Available size for background includes margins
            Thickness newBackgroundMargin = new Thickness(globalNameDisplayWidth + UiSessionTimelinesBackgroundMarginPadding, 0, 0, 0);
            this.rectSessionTimelineBackground.Margin = newBackgroundMargin;

            // Items are told to show their session icon only when the set holds more than one
            // item.
            bool timelinePadding = false;
            if (GetCompositeSessionContainerCount() > 1)
            {
                timelinePadding = true;
            }

            foreach (ICompositeSessionItem compositeSessionItem in compositeSessionItems)
            {
                compositeSessionItem.UpdateDisplayPositionOffsets(canvasCompareSetItem.Width,
                    UiCompareSetDetailsWidth, globalSessionLapsDropDownStartPosX, showSessionIcon: timelinePadding);
            }
        }

        #region Private event handlers

        /// <summary>
        /// Only the right button opens the menu, and it is anchored to the set icon whichever
        /// element was clicked.
        /// </summary>
        private void HandleCompareSetAreaMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                contextMenuSetIcon.PlacementTarget = imageSetIcon;
                contextMenuSetIcon.IsOpen = true;
            }
        }

        /// <summary>
        /// A left click does not collapse the set directly. It sends a CollapseSetOnTimeline signal
        /// carrying this set's id over the signal bus.
        /// </summary>
        private void HandleCollapseIconMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                signalBus.Send(new CollapseSetOnTimeline(SetGuid));
            }
        }

        /// <summary>
        /// Rebuilds the menu on every open with one entry per loaded set, this one included. Each
        /// icon shows its pinned state, and each entry's Tag stores the set number for the click
        /// handler. Aliased edge mode renders the icon without anti-aliasing.
        /// </summary>
        private void HandleContextMenuSetIconOpened(object sender, RoutedEventArgs e)
        {
            contextMenuSetIcon.Items.Clear();

            foreach (var compositeSessionContainer in sessionService.CompositeSessionContainerControllers)
            {
                var icon = IconGenerator.CreateSessionTagIconWithCheck(compositeSessionContainer.SetColor, compositeSessionContainer.IsPinnedOnTimeline);
                Image menuIcon = new Image
                {
                    Source = icon,
                    Margin = new Thickness(4, 0, 0, 0)
                };
                menuIcon.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);

                var menuItem = new MenuItem
                {
                    Header = compositeSessionContainer.GenerateSetDescription(),
                    Icon = menuIcon,
                    Tag = compositeSessionContainer.SetNumber
                };
                menuItem.Click += HandleCompareSetMenuItemToggleVisibilityClick;

                contextMenuSetIcon.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// The mouse position is taken relative to the clicked menu item and hit tested against
        /// this set's canvas. If the hit is an Image, the entry's set has its pinned state flipped;
        /// otherwise that set is made active by a signal.
        /// </summary>
        private void HandleCompareSetMenuItemToggleVisibilityClick(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuItem menuItem)
            {
                return;
            }

            // The cast holds because HandleContextMenuSetIconOpened always stores an int set
            // number in Tag.
            int setNumber = (int)menuItem.Tag;

            if (this.canvasCompareSetItem.InputHitTest(Mouse.GetPosition(menuItem)) as UIElement is Image)
            {
                // We've just clicked on the icon, which toggles the set on the timeline
                // HACK HACK HACK there's no side-effect-free way to locate the correct compare set container controller
                // because their set numbers can be random oafter load. So I'm iterating over the collection here until
                // I find the correct model item - look away now...
                foreach (ICompositeSessionContainerController csccModel in sessionService.CompositeSessionContainerControllers)
                {
                    if (csccModel.SetNumber == setNumber)
                    {
                        // This is annoying - the CSCC model has a property, but it's not observable so we can't bind
                        // to it or anything. But this namespace doesn't even have a reference to the interface for it
                        // so we can't implement it one way or the other here. We have to defer to the session service.
                        csccModel.IsPinnedOnTimeline = !csccModel.IsPinnedOnTimeline;
                        // The session service is told after the flag is flipped, and the loop
                        // stops at the first set with that number.
                        sessionService.SetLoadedSessionIsOnTimeLine(csccModel);
                        return;
                    }
                }
            }
            else
            {
                // We've merely clicked on the body, which makes it the active one.
                signalBus.Send(new Api.Data.Sessions.SetActiveSetAssociation(setNumber));
            }
        }

        /// <summary>
        /// Passes a compare-mode change from the view model on to the service, keyed by this set's
        /// SetGuid.
        /// </summary>
        private void OnSessionCompareModeChanged(object? sender, SessionCompareMode e)
        {
            setCompareService.SetCompareModeForSet(SetGuid, e);
        }

        #endregion

        #endregion

        /// <summary>
        /// Removing the handler stops the view model's event from keeping a reference to this item
        /// after disposal.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            ViewModel.SessionCompareModeChanged -= OnSessionCompareModeChanged;
        }

        #region Fields

        /// <summary>
        /// Width tolerance used only by SetGlobalDetailsWidth.
        /// </summary>
        private const double Epsilon = 0.01;

        /// <summary>
        /// Flipped only by CollapseSetOnTimeline, and only when that method gets past its early
        /// return.
        /// </summary>
        private bool isCollapsed = false;
        private readonly ISessionService sessionService;
        private readonly ISetCompareService setCompareService;
        private readonly ISignalBus signalBus;

        // Bottom-level item start height - all session items have the same height
        internal const double UiHeightPerCompositeSessionItem = 18;
        internal const double UiSpacingBetweenCompositeSessionItem = 2;
        /// <summary>
        /// 18 + 2 = 20, the vertical step between stacked session canvases.
        /// </summary>
        internal const double UiHeightPerCompositeSessionItemWithSpacing = UiHeightPerCompositeSessionItem + UiSpacingBetweenCompositeSessionItem;

        // Composite session items which take up the full timeline
        private readonly List<ICompositeSessionItem> compositeSessionItems;

        /// <summary>
        /// Set by the constructor and SetCanvasWidth; it feeds every width calculation in
        /// RepositionAndResizeUiElements.
        /// </summary>
        private double displayWidth;
        /// <summary>
        /// Width of the shared name column. It starts at 0 until SetGlobalDetailsWidth changes it.
        /// </summary>
        private double globalNameDisplayWidth;
        /// <summary>
        /// Derived as 52 plus the name width, and passed to each item as the x position of its lap
        /// drop-down.
        /// </summary>
        private double globalSessionLapsDropDownStartPosX;
        /// <summary>
        /// Last height computed by CalculateRequiredRectangleHeightForSet.
        /// </summary>
        private double parentRectangleHeight;

        // Set association colour
        private AtlasColor setColour;

        // Set association number
        private int setNumber;

        // Primary container canvas
        private Canvas canvasCompareSetItem;
        /// <summary>
        /// Filled only when opened; see HandleContextMenuSetIconOpened.
        /// </summary>
        private ContextMenu contextMenuSetIcon;

        // Primary canvas elements
        private Rectangle compareSetDetailsBackground;
        private Image imageSetIcon;
        private Image collapseIcon;
        private TextBlock textBlockSetNumber;
        private Rectangle rectSetDetailsLapDropDownAndShortcuts;
        private Rectangle rectSessionTimelineBackground;
        private readonly ITimelineViewModelServices timelineServices;

        // padding between the SetItem and the SessionItem's timeline background - width of the Session drop-down arrow icon
        private const double UiSessionTimelinesBackgroundPadding = 248;

        // padding between the Set Item and the SessionItem's timeline background - width of the Session drop-down arrow icon
        private const double UiSessionTimelinesBackgroundMarginPadding = 242;

        // The SetItem has an exact width - we need to account for this when setting the width of the lap drop down
        private const double UiPaddingCompareSetItemSides = 9;

        /// <summary>
        /// Width of the details column holding the collapse icon, set icon and number. It is also
        /// the silver strip's left margin and the x value passed to each item.
        /// </summary>
        private const double UiCompareSetDetailsWidth = 52;


        #endregion
    }
}
