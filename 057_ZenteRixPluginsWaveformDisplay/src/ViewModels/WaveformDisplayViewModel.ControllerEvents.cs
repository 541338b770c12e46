/*
 * Event handlers for the waveform display view model. They react to the session container and
 * composite sessions, to parameter controllers, to cursor, distribution and drag signals, to event
 * filters and to key commands. Most handlers that touch session data first read
 * CompositeSessionContainerController into a local and return early unless
 * ShouldDisplayProcessingExecute accepts it. They then either request data, update displayCache,
 * the legend or parameterPropertyCache, or invalidate the scene. Parameter property changes mostly
 * end in scene.InvalidateTheDisplay(true), the call the existing comments describe as tossing the
 * whole cache, while data-source changes also trigger new data requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

using Autofac;

using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Automation.Api;
using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.Distribution;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;
using ZenteRix.Plugins.WaveformDisplay.Services;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Platform;


namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
   internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel
   {
      /// <summary>
      /// After the guard, point data is always resent to the display control. The extra
      /// reset-and-request step runs only when left-to-right drawing is possible and the panner
      /// reports ZoomFinished.
      /// </summary>
      private void HandleCompositeSessionContainerControllerPannerStateChanged(object sender, PannerStateChangedEventArgs e)
      {
         // The property is read once, so the guard and every later call in this handler work on
         // the same container instance even if the property is reassigned meanwhile.
         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;

         // The cache is cleared before the lap duration and timebase are reset, so points cached
         // for the old zoom are not kept alongside the data requested for the new timebase.
         if (CanDrawLeftToRight() && PanningState.ZoomFinished == e.State)
         {
            displayCache.ClearCache();
            SetupLapDuration();
            ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();
         }
         sceneController.SendPointDataToDisplayControl(compositeSessionContainerController, InGenericXAxisMode);

         //Need to invalidate display because we probably need to flush the data from the previous data request from the Io.
         scene.InvalidateTheDisplay();
      }

      /// <summary>
      /// Does nothing when the container is set to null. Otherwise it reloads the saved x-axis
      /// mapping, then prepares the distance mapping assistant for the new container, then drops
      /// pending updates that belonged to the previous container.
      /// </summary>
      private void HandleCompositeSessionContainerControllerSet(object sender, EventArgs e)
      {
         if (CompositeSessionContainerController != null)
         {
            ReloadSavedXAxisMappingInstance();
            SetupDistanceXAxisMappingAssistantForCurrentContainer();
            ClearPendingUpdates();
         }
      }

      private void HandleCompositeSessionControllerColorPropertyChanged(object sender, ColorChangedEventArgs e)
      {
         scene.InvalidateTheDisplay(true);
      }

      private void HandleCompositeSessionControllerLapsRebuilt(object sender, EventArgs e)
      {
         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;

         // A direct cast: a sender of another type throws InvalidCastException, and only a null
         // sender reaches the null check below.
         ICompositeSessionController compositeSessionController = (ICompositeSessionController) sender;
         if (compositeSessionController == null)
            return;
         // Lap rebuilds from non-primary sessions are ignored; only the primary session of the
         // current container drives the lap state.
         if (compositeSessionController.InstanceIdentifier != compositeSessionContainerController.PrimaryCompositeSession.InstanceIdentifier)
            return;

         // This handler only raises the flag rather than rebuilding the lap collection, and then
         // recalculates the lap duration.
         lapCollectionRequiresUpdate = true;
         SetupLapDuration();
      }

      private void HandleCompositeSessionOffsetChanged(object sender, OffsetChangedEventArgs e)
      {
         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;
         // An offset shift moves the data in x, so data is requested again. When statistics are
         // shown, they are recalculated with forceRecalc, passing the x-axis mapping only in
         // generic x-axis mode.
         MakeDataRequestsNow(null);
         if (StatisticsActive)
            statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, forceRecalc: true);
      }

      /// <summary>
      /// Only generic x-axis mode reacts. The sender must be a composite session controller, since
      /// 'as' turns any other sender into null.
      /// </summary>
      private void HandleCompositeSessionTimebaseChanged(object sender, TimebaseChangedEventArgs e)
      {
         if (!InGenericXAxisMode)
            return;

         ICompositeSessionController correspondingController = sender as ICompositeSessionController;
         if (correspondingController == null)
            return;

         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;

         // A non-primary session changing its timebase only needs new data requests. The primary
         // session is resent only while the panner is Idle. During panning, the panner-state
         // handler above resends point data when the state changes.
         if (!correspondingController.IsPrimary)
         {
            // The throttle interval is set before the request, so the request made next uses the
            // value 50.
            dataRequestsManager.ThrottleDataRequestsCurrentInterval = 50;
            MakeDataRequests(compositeSessionContainerController);
         }
         else if (compositeSessionContainerController.PannerState() == PanningState.Idle)
         {
            ValidateTimebaseAndResendAllDataToControl(compositeSessionContainerController);
         }
      }

      private void HandleContextMenuRequested(object sender, bool show)
      {
         IsContextMenuOpen = show;
      }

      private void HandleCopyLegendCommand(object sender, KeyInputInfo keyInputInfo)
      {
         // Key commands are broadcast with a target view model id; only the instance they address
         // copies its legend.
         if (keyInputInfo.ViewModelId != InstanceIdentifier)
            return;
         // Legend.HasSelectedParameters is passed as the flag, so the copy behaviour depends on
         // whether any legend parameter is selected.
         Legend.CopyToClipboard(Legend.HasSelectedParameters);
      }
      
      private void HandleCursorChanged(object sender, GraphicsCursor newCursor)
      {
         Cursor = newCursor;
      }

      private void HandleCursorCommandContextMenu(CursorMode cursorMode)
      {
         HandleSetCursorModeCommand(cursorMode);
      }

      private void HandleCursorModeChanged(WaveformCursorModeChanged signalPayload)
      {
         // Signals are ignored while this display is inactive, so only the active waveform display
         // follows the global cursor mode.
         if (!Display.IsActive)
            return;

         // Maps the API cursor enum to the plugin's own CursorMode. Any value other than the three
         // listed leaves CursorMode unchanged.
         switch (signalPayload.Data)
         {
            case ZenteRix.Api.Cursors.CursorMode.CrossHair:
               CursorMode = CursorMode.CrossHair;
               break;
            case ZenteRix.Api.Cursors.CursorMode.Gradient:
               CursorMode = CursorMode.Gradient;
               break;
            case ZenteRix.Api.Cursors.CursorMode.Value:
               CursorMode = CursorMode.Value;
               break;
         }
      }

      private void HandleEosStatisticCompleted(object sender, EosStatisticsCompletedEventArgs e)
      {
         // Completed end-of-session statistics change the legend's values, so the legend is
         // refreshed from the current container before redrawing.
         Legend.UpdateParameterValues(CompositeSessionContainerController);
         scene.InvalidateTheDisplay();
      }
      
      private void HandleDataResultChanged(object sender, DataResultChangedEventArgs args)
      {
         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;

         IParameterController parameter = args.ParameterController;
         // Results with no parameter, or whose session key is CompositeSessionKey.Empty, cannot be
         // placed in the cache and are dropped.
         if (parameter == null || parameter.CompositeSessionKey == CompositeSessionKey.Empty)
            return;

         // The parameter with identifier "TDiff:Internal" is treated as the difference trace. Its
         // flag is passed to the cache and also decides whether the redraw below passes true.
         bool isDifference = parameter.Identifier == "TDiff:Internal";
         bool isPrimarySessionSource = parameter.CompositeSessionKey == compositeSessionContainerController.PrimaryCompositeSession.Key;

         // The cache receives the mapping, the axis mode, the left-to-right state and the cursor
         // percentage with each result. When it returns false, new data requests are made instead
         // of relying on this result alone.
         if (!displayCache.UpdateCacheWithParameterData(parameter.InstanceIdentifier, parameter.CompositeSessionKey,
                                                        args.DataResult, xAxisMappingInstance, InGenericXAxisMode,
                                                        args.DataRequestGenericXAxisData, isDifference, isPrimarySessionSource,
                                                        CanDrawLeftToRight(),
                                                        sceneController.CursorPercentage))
         {
            MakeDataRequests(null);
         }

         Legend.UpdateParameterValues(CompositeSessionContainerController, parameter);
         scene.InvalidateTheDisplay(isDifference);

         // In print mode, the subscriptions to all sessions and the container are dropped once a
         // result has been handled.
         if (IsInPrintMode)
            UnsubscribeFromAllSessionsAndContainer();
      }

      private void HandleDeleteTrace(object sender, KeyInputInfo keyInputInfo)
      {
         // Only the active display deletes traces, because the key command reaches every instance.
         if (!IsActive)
            return;

         // Picks every parameter set holding at least one selected parameter. ToList snapshots
         // them before sets are removed from the provider below. For example, set A with a1
         // selected and a2 not, plus set B with nothing selected: only A is chosen.
         List<IParameterSetController> parameterSetControllers = parameterSetProvider.ParameterSetControllers.Where(parameterSetController => parameterSetController.ParameterControllers.Any(p => p.IsSelected)).ToList();
         // All parameters of the chosen sets are reported, not just the selected ones: in the
         // example, both a1 and a2. They are reported before their sets are removed.
         IEnumerable<IParameterController> paramControllers = parameterSetControllers.SelectMany(s => s.ParameterControllers);
         timeDeltaController.OnParameterManuallyRemoved(paramControllers);

         foreach (var parameterSetController in parameterSetControllers)
            parameterSetProvider.RemoveParameterSetController(parameterSetController);
      }

      private void HandleDisplayModelPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // These two properties change with focus and scene activity only, so they skip the full
         // property update and data resend.
         if (e.PropertyName == "SceneIsActive" || e.PropertyName == "IsSceneKeyboardFocusWithin")
            return;

         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (ShouldDisplayProcessingExecute(compositeSessionContainerController))
         {
            UpdateDisplayProperties();
            ValidateTimebaseAndResendAllDataToControl(CompositeSessionContainerController);
            // The cursor mode is refreshed after display properties are updated and data is
            // resent, and only when CursorMode itself changed.
            if (e.PropertyName == "CursorMode")
            {
               RefreshCursorMode();
            }
         }
      }

      private void HandleDistributionChanged(DistributeChanged signalPayload) 
      {
         // Ignored in print mode and on inactive displays.
         if (!Display.IsActive || IsInPrintMode)
            return;

         // Auto-distribution and reset run under lockRedrawDisplay, so they do not interleave with
         // other code holding that lock. A payload of true distributes and false resets.
         lock (lockRedrawDisplay)
         {
            if (signalPayload.Data)
               DistributionAssistant.AutoDistribute(parameterSetProvider);
            else
               DistributionAssistant.Reset(parameterSetProvider);
         }
         // The parameter cache is synced after the lock is released. The display passes true only
         // in Gradient cursor mode.
         parameterPropertyCache.SyncAllParameters(parameterSetProvider, CompositeSessionContainerController);
         scene.InvalidateTheDisplay(CursorMode == CursorMode.Gradient);
      }

      private void HandleDragSessionOffsetEnd(DragSessionOffsetEnd cmd)
      {
         // Drag signals carry a container instance id. Only the display showing that container
         // stops the drag.
         if (ShouldDisplayProcessingExecute(CompositeSessionContainerController) && CompositeSessionContainerController.InstanceIdentifier == cmd.Data)
            sceneController.StopCompositeSessionOffsetDrag();
      }

      private void HandleDragSessionOffsetStart(DragSessionOffsetStart cmd)
      {
         // Starts the offset drag only when the payload's container id matches this display's
         // container, and passes the whole payload to the scene controller.
         if (ShouldDisplayProcessingExecute(CompositeSessionContainerController) && CompositeSessionContainerController.InstanceIdentifier == cmd.Data.CompositeSessionContainerInstanceIdentifier)
            sceneController.StartCompositeSessionOffsetDrag(cmd.Data);
      }

      private void HandleEventFilterProviderNewEventFiltersAvailable(object sender, FilteredArgs e)
      {
         // An empty or null FilterId applies to every display. A non-empty one must match
         // ApplicableScopeIdentity.
         if (!string.IsNullOrEmpty(e.FilterId) && e.FilterId != ApplicableScopeIdentity)
            return;
         ApplyEventFilters();
      }

      private void HandleEventFilterServiceFilteredEventsAvailable(object sender, FilteredEventsAvailableEventArgs e)
      {
         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;

         // Filtered events for sessions other than the primary one are ignored. Event data is then
         // requested for the current timebase and axis mode.
         if (compositeSessionContainerController.PrimaryCompositeSession.Key != e.CompositeSessionKey)
            return;

         eventDataService.RequestEventDataForTimebaseAndUpdateCache(CompositeSessionContainerController, InGenericXAxisMode, DrawLeftToRight);
      }
      
      private void HandleGradientChanged(object sender, GradientCursorChangedEventArgs args)
      {
         // Passes the gradient together with the x-axis start and end values from the cursor to
         // recompute the multiplier.
         SetGradientCursorMultiplier(args.Gradient, args.XAxisStartNanoValue, args.XAxisEndNanoValue);
      }
      
      private void HandleHideShowTrace(object sender, KeyInputInfo keyInputInfo)
      {
         // Only the active display toggles the hidden state of the selected parameters.
         if (!IsActive)
            return;
         UpdateSelectedParametersHiddenState();
      }

      private void HandleHideWaveformCursor(HideDisplayCursor payload)
      {
         // Clears the cursor by setting CursorMode to None, on the active display only.
         if (!Display.IsActive)
            return;

         CursorMode = CursorMode.None;
      }

      /// <summary>
      /// The interval and the current generic interval are written into the display model without
      /// notification. The data range refresh is then scheduled only when a container exists.
      /// </summary>
      private void HandleLivePrivateTimebaseIntervalChanged(object sender, long livePrivateTimebaseInterval)
      {
         // Base Private Timebase Model Property
         Display.SetValueWithoutNotify("LivePrivateTimebaseInterval", livePrivateTimebaseInterval);
         // The generic interval is taken from this view model's own property rather than from the
         // event.
         Display.SetValueWithoutNotify("LivePrivateTimebaseGenericInterval", this.LivePrivateTimebaseGenericInterval);

         ICompositeSessionContainerController compositeSessionContainerController = CompositeSessionContainerController;
         if (compositeSessionContainerController == null)
            return;

         // The data range refresh runs on the task pool rather than in this handler. The container
         // is captured here, so the refresh uses this container even if the property changes
         // before it runs.
         Scheduler.Schedule(DispatcherSchedulerProvider.TaskPool,
                            () => OnDataRangeChanged(compositeSessionContainerController.PrimaryCompositeSession));
      }

      private void HandleMaximumUpdateIntervalsChanged(object sender, MaximumUpdateIntervalsChangedEventArgs e)
      {
         // Copies both limits from the event: one throttles data requests and the other throttles
         // display refreshes.
         DataRequestsMaximumUpdateInterval = e.MaximumUpdateIntervals.WaveformDataRequestsMaximumUpdateInterval;
         DisplayRefreshMaximumUpdateInterval = e.MaximumUpdateIntervals.WaveformDisplayRefreshMaximumUpdateInterval;
      }

      private void HandleMouseInteractionChanged(object sender, MouseInteraction interaction)
      {
         // Only a finished left or right zoom drag zooms into the zoom box; other interactions are
         // ignored.
         if (interaction == MouseInteraction.LeftZoomed || interaction == MouseInteraction.RightZoomed)
         {
            sceneController.ZoomIntoZoomBox();
         }
      }

      private void HandleParamControllerDistributionChanged(object sender, ValueChangedEventArgs<int> e)
      {
         // Ignored in print mode or when the sender is not a parameter controller. Otherwise all
         // parameters are resynced, not just the sender, because a distribution range change can
         // affect the other traces.
         if (!(sender is IParameterController controller) || IsInPrintMode)
            return;

         parameterPropertyCache.SyncAllParameters(parameterSetProvider, CompositeSessionContainerController);
         scene.InvalidateTheDisplay();
      }

      private void HandleParamControllerShowUnitsChanged(object sender, ValueChangedEventArgs<bool> e)
      {
         //Rather than search for the index of the trace in the trace over time axis and redraw that trace, I'm going to toss the whole cache.
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerAdditionalMarkersChanged(object sender, ValueChangedEventArgs<string> e)
      {
         //Rather than search for the index of the trace in the trace over time axis and redraw that trace, I'm going to toss the whole cache.
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerClipTraceChanged(object sender, ValueChangedEventArgs<bool> e)
      {
         if (!(sender is IParameterController controller))
            return;
         //Rather than search for the index of the trace in the trace over time axis and redraw that trace, I'm going to toss the whole cache.
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
      {
         // In print mode, colour changes are not applied.
         if (IsInPrintMode)
            return;

          if (!(sender is IParameterController controller))
             return;

         // Unlike distribution changes, only the sender's cached properties are synced before the
         // full redraw.
         parameterPropertyCache.SyncParameterWithCache(controller);
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerConditionalLimitsChanged(object sender, ValueChangedEventArgs<double> e) 
      {
         // The display/critical/warning minimum and maximum events all share this handler and
         // redraw everything.
         if (!(sender is IParameterController controller))
            return;

         //Rather than search for the index of the trace in the trace over time axis and redraw that trace, I'm going to toss the whole cache.
         scene.InvalidateTheDisplay(true);
      }

      /// <summary>
      /// Removes every handler this view model attached to the controller, so the disposed
      /// controller no longer calls back into it. The direct cast throws if the sender is not a
      /// parameter controller.
      /// </summary>
      private void HandleParameterControllerDisposed(object sender, EventArgs e)
      {
         IParameterController parameterController = (IParameterController)sender;
         // Removing a new delegate works because delegates built from the same method and target
         // compare equal to the ones added. Several events share one handler method and need one
         // removal each.
         parameterController.Disposed -= new EventHandler(HandleParameterControllerDisposed);
         parameterController.ColorChanged -= new EventHandler<ValueChangedEventArgs<AtlasColor>>(HandleParameterControllerColorChanged);
         parameterController.ShowUnitsChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParamControllerShowUnitsChanged);
         parameterController.SampleModeChanged -= new EventHandler<ValueChangedEventArgs<SampleMode>>(HandleParameterControllerSampleModeChanged);
         parameterController.IsSelectedChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerIsSelectedChanged);
         parameterController.ModelPropertyChanged -= new EventHandler<PropertyChangedEventArgs>(HandleParameterControllerModelPropertyChanged);
         parameterController.DistributionMaximumChanged -= new EventHandler<ValueChangedEventArgs<int>>(HandleParamControllerDistributionChanged);
         parameterController.DistributionMinimumChanged -= new EventHandler<ValueChangedEventArgs<int>>(HandleParamControllerDistributionChanged);
         parameterController.DisplayMinimumChanged -= new EventHandler<ValueChangedEventArgs<double>>(HandleParameterControllerConditionalLimitsChanged);
         parameterController.DisplayMaximumChanged -= new EventHandler<ValueChangedEventArgs<double>>(HandleParameterControllerConditionalLimitsChanged);
         parameterController.CriticalMinimumChanged -= new EventHandler<ValueChangedEventArgs<double>>(HandleParameterControllerConditionalLimitsChanged);
         parameterController.CriticalMaximumChanged -= new EventHandler<ValueChangedEventArgs<double>>(HandleParameterControllerConditionalLimitsChanged);
         parameterController.ClipTraceChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerClipTraceChanged);
         parameterController.WarningMinimumChanged -= new EventHandler<ValueChangedEventArgs<double>>(HandleParameterControllerConditionalLimitsChanged);
         parameterController.WarningMaximumChanged -= new EventHandler<ValueChangedEventArgs<double>>(HandleParameterControllerConditionalLimitsChanged);
         parameterController.ShowCriticalLimitsChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerShowConditonalLimitsChanged);
         parameterController.ShowWarningLimitsChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerShowConditonalLimitsChanged);
         parameterController.AdditionalMarkersChanged -= new EventHandler<ValueChangedEventArgs<string>>(HandleParameterControllerAdditionalMarkersChanged);
         parameterController.UnderlyingDataSourceChanged -= new EventHandler(HandleParameterControllerUnderlyingDataSourceChanged);
         parameterController.FilterTypeChanged -= new EventHandler<ValueChangedEventArgs<FilterType>>(HandleParameterControllerUnderlyingDataSourceChanged);
         parameterController.TrendTypeChanged -= new EventHandler<ValueChangedEventArgs<TrendType>>(HandleParameterControllerUnderlyingDataSourceChanged);
         parameterController.InterpolateBetweenSamplesChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerInterpolateBetweenSamplesChanged);
         parameterController.YScaleModeChanged -= new EventHandler<ValueChangedEventArgs<ParameterYScaleMode>>(HandleParameterControllerYScaleModeChanged);
         parameterController.FormatStringChanged -= new EventHandler<ValueChangedEventArgs<string>>(HandleParameterControllerFormatStringChanged);
         parameterController.IsAvailableChanged -= new EventHandler<IsAvailableChangedEventArgs>(HandleParameterControllerIsAvailableChanged);
         parameterController.WeightedStatisticsChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerWeightedStatisticsChanged);
         parameterController.IsDifferenceChanged -= new EventHandler<ValueChangedEventArgs<bool>>(HandleParameterControllerUnderlyingDataSourceChanged);
      }

      private void HandleParameterControllerFormatStringChanged(object sender, ValueChangedEventArgs<string> e)
      {
         //Rather than search for the index of the trace in the trace over time axis and redraw that trace, I'm going to toss the whole cache.
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerInterpolateBetweenSamplesChanged(object sender, ValueChangedEventArgs<bool> e)
      {
         // Interpolation changes the data that is fetched, so new data is requested without an
         // immediate redraw.
         MakeDataRequests(null);
      }

      private void HandleParameterControllerIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
      {
         // Only a parameter becoming available triggers work; one becoming unavailable is ignored.
         if (!e.IsAvailable)
         {
            return;
         }
         IParameterController parameterController = (IParameterController)sender;
         // Recalculates statistics only for the parameter set that owns this parameter, matched by
         // ParentInstanceIdentifier. This call passes xAxisMappingInstance whatever the axis mode.
         statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, xAxisMappingInstance, parameterSetProvider.ParameterSetControllers.Where(psc => psc.InstanceIdentifier.Equals(parameterController.ParentInstanceIdentifier)), forceRecalc: true);
      }

      private void HandleParameterControllerIsSelectedChanged(object sender, ValueChangedEventArgs<bool> e)
      {
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         bool needToUpdate = false;

         // Only LineStyle, TraceStyle and TraceWidth redraw; other model property changes are
         // ignored here.
         switch (e.PropertyName)
         {
            case "LineStyle":
            case "TraceStyle":
            case "TraceWidth":
                  needToUpdate = true;
               break;
         }

         if (needToUpdate)
         {
            scene.InvalidateTheDisplay(true);
         }
      }

      private void HandleParameterControllerSampleModeChanged(object sender, ValueChangedEventArgs<SampleMode> e)
      {
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerShowConditonalLimitsChanged(object sender, ValueChangedEventArgs<bool> e)
      {
         //Rather than search for the index of the trace in the trace over time axis and redraw that trace, I'm going to toss the whole cache.
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerWeightedStatisticsChanged(object sender, ValueChangedEventArgs<bool> e)
      {
         // A weighting change alters the statistic values, so they are recalculated with
         // forceRecalc when shown, and the display is redrawn either way.
         if (StatisticsActive)
            statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, forceRecalc: true);

         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterControllerUnderlyingDataSourceChanged(object sender, EventArgs e)
      {
         // Direct cast: a sender of another type throws. The parameter's cached properties are
         // removed first, even when no data is to be retrieved.
         IParameterController parameterController = (IParameterController)sender;
         parameterPropertyCache.RemoveParameterFromCache(parameterController.InstanceIdentifier);

         if (!ShouldRetrieveData)
            return;

         // End-of-session statistic parameters are also passed to the EOS request manager, which
         // may be null.
         if (parameterController.TrendType == TrendType.EosStatistics)
            eosDataRequestsManager?.OnParameterControllerUnderlyingDataSourceChanged(parameterController);

         if (StatisticsActive)
            statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, forceRecalc: true);

         // After the statistics refresh, the display is redrawn and data is requested again for
         // the new source.
         scene.InvalidateTheDisplay(true);
         MakeDataRequests(null);
         // The legend's view refresh is queued on the dispatcher scheduler rather than run on the
         // thread raising the event.
         Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () => Legend.ParameterSetsView.Refresh());
      }

      private void HandleParameterControllerYScaleModeChanged(object sender, ValueChangedEventArgs<ParameterYScaleMode> e)
      {
         scene.InvalidateTheDisplay(true);
      }

      private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
      {
         // Reordered display indexes move traces, so the whole display is invalidated.
         scene.InvalidateTheDisplay(true);
      }
   }
}
