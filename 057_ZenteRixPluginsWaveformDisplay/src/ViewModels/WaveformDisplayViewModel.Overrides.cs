/*
 * Supplies this display view model's overrides of the base display hooks. These build the
 * right-click context menu, react to workbook display property changes, switch data retrieval and
 * rendering on or off, and respond to changes in the composite session container, in a session's
 * enabled state, its data point or its data range. Most handlers read the current
 * CompositeSessionContainerController and stop early unless ShouldDisplayProcessingExecute allows
 * work. UI-bound work is marshalled to the dispatcher through Scheduler.Schedule.
 * OnCompositeSessionContainerChanging detaches handlers from the outgoing container, and
 * OnCompositeSessionContainerChanged then wires up the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using IWaveformDisplayViewModel = ZenteRix.Plugins.WaveformDisplay.Interfaces.IWaveformDisplayViewModel;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Signals;


namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
	internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel
	{
		/// <summary>
		/// Builds the menu from scratch on each call, and the order of the Add calls is the order
		/// the user sees. Checked and enabled states are read from current view model state at
		/// build time, so they reflect the display as it is when the menu is built.
		/// </summary>
		protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay ()
		{
			var items = new List<IContextMenuItemViewModel> ();

			// With no zoom extents set (an Empty rectangle) the item starts a zoom box and has no
			// shortcut. Once extents exist, the item runs the zoom command with the zoom box
			// shortcut instead.
			if (sceneController.ZoomExtents == GraphicsRectangle.Empty)
			{
				var menuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuZoomBox, null, false, ContextMenuZoomBoxCommand);
				items.Add (menuItemViewModel);
			}
			else
			{
				var menuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuZoom, Resources.ContextMenuZoomBoxShortcut, false, ContextMenuZoomCommand);
				items.Add (menuItemViewModel);
			}

			// Both undo items share ContextMenuUndoZoomCommand, and the trailing false or true is
			// the only thing that tells the two apart when the command runs.
			var undoZoomMenuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuUndoZoom, Resources.ContextMenuUndoZoomShortcut, false, ContextMenuUndoZoomCommand, false);
			items.Add (undoZoomMenuItemViewModel);

			var undoAllZoomMenuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuUndoAllZoom, Resources.ContextMenuUndoAllZoomShortcut, false, ContextMenuUndoZoomCommand, true);
			items.Add (undoAllZoomMenuItemViewModel);

			items.Add (contextMenuManager.CreateMenuSeparator ());

			var copyLegendItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuCopyLegend, null, false, ContextMenuCopyLegendCommand);
			items.Add (copyLegendItemViewModel);

			var CopyLegendSelectedItemsViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuCopyLegendSelected, Resources.ContextMenuCopyLegendSelectedShortcut, false, ContextMenuCopyLegendSelectedCommand);
			items.Add (CopyLegendSelectedItemsViewModel);

			items.Add (contextMenuManager.CreateMenuSeparator ());

			// The four cursor items share ContextMenuCursorCommand and differ only by the
			// CursorMode passed as parameter. Each is checked only when it matches the current
			// CursorMode, so at most one shows a check.
			var valueCursorMenuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuValueCursor, Resources.ContextMenuValueCursorShortcut, false, ContextMenuCursorCommand, CursorMode.Value);
			valueCursorMenuItemViewModel.IsChecked = CursorMode == CursorMode.Value;
			items.Add (valueCursorMenuItemViewModel);

			var crosshairCursorMenuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuCrosshairCursor, Resources.ContextMenuCrosshairCursorShortcut, false, ContextMenuCursorCommand, CursorMode.CrossHair);
			crosshairCursorMenuItemViewModel.IsChecked = CursorMode == CursorMode.CrossHair;
			items.Add (crosshairCursorMenuItemViewModel);

			var gradientCursorMenuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuGradientCursor, Resources.ContextMenuGradientCursorShortcut, false, ContextMenuCursorCommand, CursorMode.Gradient);
			gradientCursorMenuItemViewModel.IsChecked = CursorMode == CursorMode.Gradient;
			items.Add (gradientCursorMenuItemViewModel);

			var hideCursorMenuItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuHideCursor, Resources.ContextMenuHideCursorShortcut, false, ContextMenuCursorCommand, CursorMode.None);
			hideCursorMenuItemViewModel.IsChecked = CursorMode == CursorMode.None;
			items.Add (hideCursorMenuItemViewModel);

			items.Add (contextMenuManager.CreateMenuSeparator ());

			var referenceCursorItemViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuReferenceCursor, Resources.ContextMenuReferenceCursorShortcut, false, ContextMenuReferenceCursorCommand);
			// Reflects the scene controller's reference cursor state rather than a stored
			// property, so the tick follows the scene.
			referenceCursorItemViewModel.IsChecked = sceneController.IsReferenceCursorActive;
			items.Add (referenceCursorItemViewModel);

			items.Add (contextMenuManager.CreateMenuSeparator ());

			// Get All StatisticOption for ContextMenu and shortcut key.
			var level = GetContextMenuAndShortCutKeyStatisticLevel ();

			// Show Statistics
			IContextMenuItemViewModel showStatisticsItem = contextMenuManager.CreateMenuItem (Resources.DisplayPropertyShowStatisticsItemsName, Resources.ContextMenuShowStatisticsShortcut, false, ContextMenuShowStatisticsCommand);
			showStatisticsItem.IsChecked = ShowStatistics;
			items.Add (showStatisticsItem);

			// Calculate Delta
			IContextMenuItemViewModel calculateDeltaItem = contextMenuManager.CreateMenuItem (Resources.DisplayPropertyShowStatisticsColumnDeltaItemsName, Resources.ContextMenuShowStatisticsDeltaShortcut, false, ContextMenuShowStatisticsDeltaCommand);
			// Each statistic column item asks GetStatisticStateForLevel for its own
			// StatisticOption against the shared level.
			calculateDeltaItem.IsChecked = GetStatisticStateForLevel (level, StatisticOption.Delta);
			items.Add (calculateDeltaItem);


			// Calculate Mean
			IContextMenuItemViewModel calculateMeanItem = contextMenuManager.CreateMenuItem (Resources.DisplayPropertyShowStatisticsColumnMeanItemsName, Resources.ContextMenuShowStatisticsMeanShortcut, false, ContextMenuShowStatisticsMeanCommand);
			calculateMeanItem.IsChecked = GetStatisticStateForLevel (level, StatisticOption.Mean);
			items.Add (calculateMeanItem);


			// Calculate Min
			IContextMenuItemViewModel calculateMinItem = contextMenuManager.CreateMenuItem (Resources.DisplayPropertyShowStatisticsColumnMinItemsName, Resources.ContextMenuShowStatisticsMinShortcut, false, ContextMenuShowStatisticsMinCommand);
			calculateMinItem.IsChecked = GetStatisticStateForLevel (level, StatisticOption.Min);
			items.Add (calculateMinItem);

			// Calculate Max
			IContextMenuItemViewModel calculateMaxItem = contextMenuManager.CreateMenuItem (Resources.DisplayPropertyShowStatisticsColumnMaxItemsName, Resources.ContextMenuShowStatisticsMaxShortcut, false, ContextMenuShowStatisticsMaxCommand);
			calculateMaxItem.IsChecked = GetStatisticStateForLevel (level, StatisticOption.Max);
			items.Add (calculateMaxItem);

			// Calculate StdDev
			IContextMenuItemViewModel calculateStdDevItem = contextMenuManager.CreateMenuItem (Resources.DisplayPropertyShowStatisticsColumnStdDevItemsName, Resources.ContextMenuShowStatisticsStdDevShortcut, false, ContextMenuShowStatisticsStdDevCommand);
			calculateStdDevItem.IsChecked = GetStatisticStateForLevel (level, StatisticOption.StandardDeviation);
			items.Add (calculateStdDevItem);

			items.Add (contextMenuManager.CreateMenuSeparator ());

			// Drag Composite Session Offset
			var dragSessionOffsetViewModel = contextMenuManager.CreateMenuItem (Resources.ContextMenuDragSessionOffset, null, false);
			// Without a container there are no sessions to offer, so the parent item is disabled
			// and gets no submenu.
			if (CompositeSessionContainerController == null)
			{
				dragSessionOffsetViewModel.IsEnabled = false;
			}
			else
			{
				// Adds one submenu entry per non-primary session, with a colour tag icon and the
				// session itself as the command parameter. If only the primary session exists, the
				// parent has no children but is still enabled or disabled by CanDragSessionOffset.
				foreach (var session in CompositeSessionContainerController.CompositeSessions)
				{
					// don't add the primary session.
					if (!session.IsPrimary)
					{
						var icon = IconGenerator.CreateSessionTagIcon (session.Color);
						var subMenuItemViewModel = contextMenuManager.CreateMenuItem (session.Identifier, null, false, ContextMenuDragCompositeSessionOffsetCommand, session, icon);
						dragSessionOffsetViewModel.AddSubMenu (subMenuItemViewModel);
					}
				}
				dragSessionOffsetViewModel.IsEnabled = CanDragSessionOffset;
			}
			items.Add (dragSessionOffsetViewModel);
			items.Add (contextMenuManager.CreateMenuSeparator());

			var deleteSelectedParametersItem = contextMenuManager.CreateMenuItem (Resources.ContextMenuDeleteSelectedParameters, Resources.ContextMenuDeleteSelectedParametersShortcut, false, ContextMenuDeleteParametersCommand);
			items.Add (deleteSelectedParametersItem);

			var hidesSelectedParametersItem = contextMenuManager.CreateMenuItem (Resources.ContextMenuHideSelectedParameters, Resources.ContextMenuHideSelectedParametersShortcut, false, ContextMenuHideParametersCommand);
			// Checked only when AllSelectedParametersAreHidden is true, so a mixed selection shows
			// unchecked.
			hidesSelectedParametersItem.IsChecked = AllSelectedParametersAreHidden;
			items.Add (hidesSelectedParametersItem);

			var showScatterplotItem = contextMenuManager.CreateMenuItem (Resources.ContextMenuShowScatterplot, Resources.ContextMenuShowScatterplotShortcut, false, ContextMenuShowScatterplotCommand);
			// A scatterplot needs a pair of parameters, so the item is enabled only when exactly
			// two are selected. One or three selected parameters leave it disabled.
			showScatterplotItem.IsEnabled = GetSelectedParameters ().Count == 2;
			items.Add (showScatterplotItem);

			items.Add (contextMenuManager.CreateMenuSeparator());
			items.Add (contextMenuManager.CreateMenuItem (Resources.ContextMenuCycleXAxisModes, Resources.ContextMenuCycleXAxisModesShortcut, false, ContextMenuCycleXAxisModesCommand));
			// Each mapping becomes a checkable item added straight to the top level, not as a
			// submenu. The one equal to the current xAxisMappingAdapter is ticked.
			if (xAxisMappingsController.XAxisMappings.Count > 0)
			{
				foreach (var mapping in xAxisMappingsController.XAxisMappings)
				{
					var item = contextMenuManager.CreateMenuItem (mapping.Name, true, ContextMenuSetXAxisMappingCommand, mapping);
					item.IsChecked = mapping == xAxisMappingAdapter;
					items.Add (item);
				}
			}

			// The zero time difference item exists only in distance mode. It is enabled only while
			// TimeDiffStart is Cursor.
			if (timeDeltaController.DistanceMode)
			{
				var setZeroMenuItem = contextMenuManager.CreateMenuItem (Resources.ContextMenuZeroTimeDifference, Resources.ContextMenuZeroTimeDifferenceShortcut, false, ContextMenuZeroTimeDifferenceCommand);
				setZeroMenuItem.IsEnabled = TimeDiffStart == TimeDiffStart.Cursor;
				items.Add (setZeroMenuItem);
			}

			items.Add (contextMenuManager.CreateMenuSeparator ());

			items.Add (contextMenuManager.CreateMenuItem (Resources.ContextMenuEventFilters, false, ContextMenuShowEventFiltersCommand));
			items.Add (contextMenuManager.CreateMenuItem (Resources.ContextMenuShowMaskedEvents, false, ContextMenuShowMaskedEventsCommand));

			// Keyboard shortcut items come first, then the base class items, then docking and
			// print entries, so the base items always sit near the end of the menu.
			items.AddRange (GetContextMenuKeyboardShortcutsItemsForDisplay (true));

			items.AddRange (base.GetContextMenuItemsForDisplay());

			items.Add (contextMenuManager.CreateMenuItem (Resources.ContextMenuShowDockingArea, false, ContextMenuShowDockingAreaCommand));

            items.Add(contextMenuManager.CreateMenuSeparator());
            items.Add(contextMenuManager.CreateMenuItem (Resources.ContextMenuPrint, Resources.ContextMenuPrintShortcut, false, SystemPrintDisplayCommand));
			items.Add (contextMenuManager.CreateMenuItem (Resources.ContextMenuPrintPreview, Resources.ContextMenuPrintPreviewShortcut, false, PrintPreviewDisplayCommand));
			return items;
		}

		/// <summary>
		/// The base handler runs first. Further work is skipped unless display processing should
		/// run and the change targets this display's type. Property names are matched as literal
		/// strings, so a renamed property would silently fall through every branch.
		/// </summary>
		protected override void HandleWorkbookDisplayPropertyChanged (WorkbookDisplayPropertyChanged workbookParameterPropertyChanged)
		{
			base.HandleWorkbookDisplayPropertyChanged (workbookParameterPropertyChanged);

			var data = workbookParameterPropertyChanged.Data;

			if (!ShouldDisplayProcessingExecute (CompositeSessionContainerController))
				return;

			if (Display.DisplayType.Equals (data.DisplayType)) {
				if (data.PropertyName.Equals ("ShowStatistics")) {
					// Legend column visibility is updated on the dispatcher because the legend is
					// UI-bound.
					Scheduler.Schedule (DispatcherSchedulerProvider.Dispatcher, () => Legend.UpdateVisibleStatisticsColumns (ShowStatistics));
				} else if (data.PropertyName.Equals ("ShowLapMarkers")) {
					Scheduler.Schedule (DispatcherSchedulerProvider.Dispatcher, () => ValidateTimebaseAndResendAllDataToControl (CompositeSessionContainerController));
				} else if (data.PropertyName.Equals ("MaskEventsAll") || data.PropertyName.Equals ("MaskEventsHigh") ||
						   data.PropertyName.Equals ("MaskEventsMedium") ||
						   data.PropertyName.Equals ("MaskEventsLow")) {
					// All four masks are copied whichever one changed, keeping
					// eventRetrievalAndVisibility consistent. The event filter is then updated and
					// event data re-requested for the current timebase so masked events appear or
					// disappear.
					eventRetrievalAndVisibility.MaskHigh = MaskEventsHigh;
					eventRetrievalAndVisibility.MaskMedium = MaskEventsMedium;
					eventRetrievalAndVisibility.MaskLow = MaskEventsLow;
					eventRetrievalAndVisibility.MaskAll = MaskEventsAll;
					eventFilterService.UpdateFilter (currentEventFilters, eventRetrievalAndVisibility.ToPriorityMask, false);
					eventDataService.RequestEventDataForTimebaseAndUpdateCache (CompositeSessionContainerController, InGenericXAxisMode, DrawLeftToRight);
				} else if (data.PropertyName.Equals ("CircuitStripeSource")) {
					// The backing field is re-read from the stored property, defaulting to None.
					// The stripe is set up only for a real source, and the timebase validator's
					// ShowCircuitStripe flag follows whether a source is set.
					circuitStripeSource = GetPropertyValue (CircuitStripeSource.None, "CircuitStripeSource");
					if (CircuitStripeSource != CircuitStripeSource.None) {
						SetupCircuitStripe ();
					}
					timebaseValidator.ShowCircuitStripe = CircuitStripeSource != CircuitStripeSource.None;
				} else if (data.PropertyName.Equals ("ShowCircuitStripeLabels")) {
					showCircuitStripeLabels = GetPropertyValue (false, "ShowCircuitStripeLabels");
					// Labels are not redrawn here; circuitStripeUpdateRequired only marks the
					// stripe for a later update.
					circuitStripeUpdateRequired = true;
				} else if (data.PropertyName.Equals ("LegendShowUnits")) {
					Legend.ShowUnits = LegendShowUnits;
				} else if (data.PropertyName.Equals ("LegendShowWarningIndicators")) {
					UpdateLegendWarningIndicators (LegendShowWarningIndicators);
				}
			}
		}

		/// <summary>
		/// Runs when ShouldRetrieveData flips. The value is read once into a local so every step
		/// below acts on the same state.
		/// </summary>
		protected override void NotifyShouldRetrieveDataChanged ()
		{
			base.NotifyShouldRetrieveDataChanged ();

			var shouldRetrieveData = ShouldRetrieveData;
			statisticsController.ShouldUpdate = shouldRetrieveData;
			// The EOS request manager is optional, so it is only told when present.
			if (eosDataRequestsManager is not null)
				eosDataRequestsManager.ShouldRetrieveData = shouldRetrieveData;

			if (shouldRetrieveData)
			{
				// Pending updates are cleared before the renderer is re-enabled and the view model
				// re-registered with the update loop under its Title. This keeps updates queued
				// while retrieval was off from being applied.
				ClearPendingUpdates ();
				scene.GraphicsRenderer.RendererEnabled = true;
				updateLoop.Register (this, Title);
				Scheduler.Schedule (DispatcherSchedulerProvider.Dispatcher, () => Legend.RefreshColumns ());
			}
			else
			{
				// When retrieval stops, the view model leaves the update loop before rendering is
				// disabled.
				updateLoop.Unregister (this);
				scene.GraphicsRenderer.RendererEnabled = false;
			}

			var compositeContainer = CompositeSessionContainerController;
			// This runs whether retrieval was just enabled or disabled. If processing should run,
			// it re-subscribes each session, refreshes statistics when shown, sets up lap duration
			// in generic x-axis mode and resends all data. Otherwise it marks the timebase
			// invalid, clears both caches and blanks the scene.
			if (ShouldDisplayProcessingExecute (compositeContainer))
			{
				foreach (var managedSession in compositeContainer.CompositeSessions)
				{
					SubscribeToSessionEvents (managedSession);
				}

				if (ShowStatistics)
				{
					// The x-axis mapping instance is passed only in generic x-axis mode and null
					// otherwise. The same pattern recurs in every statistics refresh in this
					// class.
					statisticsController.RefreshDataStatistics (CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers);
				}

				if (InGenericXAxisMode)
				{
					SetupLapDuration ();
				}

				ValidateTimebaseAndResendAllDataToControl (compositeContainer);
			}
			else
			{
				timebaseValidator.SetTimebaseIsValid (false);
				parameterPropertyCache.ClearCache ();
				displayCache.DropCache ();
				scene.ClearTheDisplay ();
			}
		}

		/// <summary>
		/// Order matters: the base container change runs first, then container events are
		/// subscribed, visuals updated and parameters set up before the scene and reference cursor
		/// are reset. The optional EOS request manager is told last.
		/// </summary>
		protected override void OnCompositeSessionContainerChanged ()
		{
			CallBaseOnCompositeSessionContainerChanged ();
			var compositeContainer = CompositeSessionContainerController;

			SubscribeToSessionControllerEvents (compositeContainer);
			UpdateVisuals (compositeContainer);
			SetupParameters ();
			ResetSceneAndReferenceCursor();
			eosDataRequestsManager?.OnCompositeSessionContainerChanged (compositeContainer);
		}

		/// <summary>
		/// Handlers are detached while CompositeSessionContainerController still refers to the
		/// outgoing container, so its panner, timebase and primary session events stop reaching
		/// this view model.
		/// </summary>
		protected override void OnCompositeSessionContainerChanging()
		{
			base.OnCompositeSessionContainerChanging();

			//Unsubscribe before the container's been changed
			if (CompositeSessionContainerController != null)
			{
				CompositeSessionContainerController.PannerStateChanged -= HandleCompositeSessionContainerControllerPannerStateChanged;
				CompositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged -= HandlePrimarySessionTimebaseChanged;
				CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandlePrimarySessionChanged;
			}
		}

		protected override void OnCompositeSessionEnabledChanged (ICompositeSessionController session)
		{
			// The whole body runs on the dispatcher because it touches parameter visibility, the
			// legend and the scene.
			Scheduler.Schedule (DispatcherSchedulerProvider.Dispatcher, () =>
			{
				// see if LoS should be enabled/disabled based on the enabled flag of the session.
				if ( timeDeltaController.DistanceMode && timeDeltaController.Visible)
				{
					// Looks up the TDiff parameter belonging to this session by name and session
					// key. Only when distance mode is on and time delta is visible is it hidden or
					// shown to match the session's enabled flag.
					var losParameter = parameterSetProvider.AvailableParameterControllers.FirstOrDefault(p => p.Name == "TDiff" && p.CompositeSessionKey == session.Key);
					if ( losParameter != null )
					{
						losParameter.IsHidden = !session.Enabled;
					}
				}

				// The legend's parameter sets view and columns are refreshed after any visibility
				// change so a disabled session's rows update.
				Legend.ParameterSetsView.Refresh ();
				Legend.RefreshColumns ();

				if (ShowStatistics)
				{
					// With statistics shown, the display is invalidated and data requested
					// immediately before statistics are refreshed. The refresh gets an extra true
					// argument that the other calls in this class leave out.
					scene.InvalidateTheDisplay (true);
					MakeDataRequestsNow ();
					statisticsController.RefreshDataStatistics (CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, true);
				}
			});
		}

		/// <summary>
		/// The base runs first, then point data goes to the display control only when processing
		/// should run.
		/// </summary>
		protected override void OnDataPointChanged (ICompositeSessionController session)
		{
			base.OnDataPointChanged(session);
			var compositeContainer = CompositeSessionContainerController;

			if (!ShouldDisplayProcessingExecute (compositeContainer))
			{
				return;
			}

			sceneController.SendPointDataToDisplayControl (compositeContainer, InGenericXAxisMode);
			// During playback the legend is updated directly and interactive graphics redrawn on
			// every change. Otherwise the legend update is posted through throttleUpdateLegend,
			// and only when it can take work.
			if (compositeContainer.PannerState () == PanningState.Playback)
			{
				if (LegendVisible)
				{
					Legend.UpdateParameterValues (CompositeSessionContainerController);
				}
				scene.RedrawInteractiveGraphics ();
			}
			else if (LegendVisible && throttleUpdateLegend.CanDoWork)
			{
				throttleUpdateLegend.Post (compositeContainer);
			}
			// Statistics are refreshed for the changed session in both playback and non-playback
			// cases.
			statisticsController.RefreshDataStatistics (session, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers);
		}

		protected override void OnDataRangeChanged (ICompositeSessionController session)
		{
			// Any exception is logged and swallowed, so a failed data range update never
			// propagates to the caller.
			try
			{
				var compositeContainer = CompositeSessionContainerController;

				if (!ShouldDisplayProcessingExecute (compositeContainer))
				{
					return;
				}

				// The primary session counts as live only while Recording. A null primary session
				// compares unequal to Recording, so it counts as not live.
				var isLive = compositeContainer.PrimaryCompositeSession?.State == SessionState.Recording;
				//If the live private timebase interval is 0, we need to set it to whatever the session's interval is
				if (isLive && LivePrivateTimebaseInterval == 0)
				{
					// Seeds the interval from the session's timebase span, for example start 100
					// and end 160 give 60. This happens only once while the interval is still 0.
					LivePrivateTimebaseInterval = session.Timebase.End - session.Timebase.Start;
				}
				dataRangesManager.UpdateDataRange (CompositeSessionContainerController, session, isLive, LivePrivateTimebaseInterval);
				// Statistics are refreshed on a range change only when the Delta statistic level
				// is active.
				if (statisticsManager.IsStatisticLevelActive (StatisticLevel.Delta))
				{
					statisticsController.RefreshDataStatistics (session, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers);
				}
			}
			catch (Exception ex)
			{
				Logger.Error ("Exception in OnDataRangeChanged", ex);
			}
		}
	}
}
