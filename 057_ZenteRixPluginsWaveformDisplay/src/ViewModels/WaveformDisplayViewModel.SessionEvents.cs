/*
 * Reacts to events and messages for a waveform display: parameters added to or removed from the
 * parameter set provider, composite sessions loading, unloading and changing, cursor moves,
 * axis-mapping messages and keyboard commands. Parameter handlers attach or detach a fixed set of
 * per-parameter change handlers and keep statisticsManager, parameterPropertyCache and
 * displayCache in step with the visible parameters. Session handlers act only for the composite
 * session container this display shows, and most of them pass through gates (ShouldDisplayUpdate,
 * ShouldDisplayProcessingExecute, print mode) before touching the scene or statistics. Legend
 * column refreshes are queued on the dispatcher. Axis-mapping work is queued on the task pool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Api;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using SELNEVO.Core;
using ZenteRix.Api.Data.XAxisMapping;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    /// <summary>
    /// A view model that displays a waveform chart for parameters.
    /// </summary>
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, IPrintableDisplayViewModel, IDisplayViewModel, IScopedActiveViewModel, IActiveViewModel, IViewModel, INotifyPropertyChanged, IDisposable, ISessionValidator, IAutomationRangeValueControl, IDroppable, IKeyHandlingSupported, IUpdateable, IStatisticsSettings, IDockableDisplay, IDisplayPrivateTimeBase, IXAxisMappingConsumer, IAutomationServiceProvider<IWaveformDisplayService>
    {
        /// <summary>
        /// Runs when a parameter set provider is disposed and detaches this view model's four
        /// provider handlers. After that, the provider's later events no longer reach this view
        /// model, and its delegate list no longer refers to it.
        /// </summary>
        private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
        {
            // This is a direct cast, so a sender of another type throws InvalidCastException. Only
            // a null sender reaches the null check as null.
            IParameterSetProvider provider = (IParameterSetProvider)sender;
            if (provider != null)
            {
                ((INotifyOfDisposal)provider).Disposed -= HandleParameterSetProviderDisposed;
                provider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
                provider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
                provider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            }
        }

        /// <summary>
        /// Background parameters are skipped entirely: they get no handlers, no data request, no
        /// statistics entry and no redraw. Any other parameter is fully wired in before data is
        /// requested for it.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            if (!e.ParameterSetController.IsBackgroundParameter)
            {
                NotifyPropertyChanged("LegendAvailable");
                IParameterController parameter = e.Parameter;
                // This list must match the detach list in the removal handler one for one, or
                // removed parameters would keep calling back. Several events share a handler:
                // filter type, trend type, underlying data source and IsDifference all route to
                // the underlying-data-source handler, and the display, critical and warning limits
                // all route to the conditional-limits handler.
                parameter.Disposed += HandleParameterControllerDisposed;
                parameter.ColorChanged += HandleParameterControllerColorChanged;
                parameter.ShowUnitsChanged += HandleParamControllerShowUnitsChanged;
                parameter.SampleModeChanged += HandleParameterControllerSampleModeChanged;
                parameter.IsSelectedChanged += HandleParameterControllerIsSelectedChanged;
                parameter.ModelPropertyChanged += HandleParameterControllerModelPropertyChanged;
                parameter.DistributionMaximumChanged += HandleParamControllerDistributionChanged;
                parameter.DistributionMinimumChanged += HandleParamControllerDistributionChanged;
                parameter.DisplayMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
                parameter.DisplayMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
                parameter.CriticalMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
                parameter.CriticalMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
                parameter.WarningMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
                parameter.WarningMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
                parameter.ClipTraceChanged += HandleParameterControllerClipTraceChanged;
                parameter.FilterTypeChanged += HandleParameterControllerUnderlyingDataSourceChanged;
                parameter.TrendTypeChanged += HandleParameterControllerUnderlyingDataSourceChanged;
                parameter.ShowCriticalLimitsChanged += HandleParameterControllerShowConditonalLimitsChanged;
                parameter.ShowWarningLimitsChanged += HandleParameterControllerShowConditonalLimitsChanged;
                parameter.AdditionalMarkersChanged += HandleParameterControllerAdditionalMarkersChanged;
                parameter.UnderlyingDataSourceChanged += HandleParameterControllerUnderlyingDataSourceChanged;
                parameter.InterpolateBetweenSamplesChanged += HandleParameterControllerInterpolateBetweenSamplesChanged;
                parameter.YScaleModeChanged += HandleParameterControllerYScaleModeChanged;
                parameter.FormatStringChanged += HandleParameterControllerFormatStringChanged;
                parameter.IsAvailableChanged += HandleParameterControllerIsAvailableChanged;
                parameter.WeightedStatisticsChanged += HandleParameterControllerWeightedStatisticsChanged;
                parameter.IsDifferenceChanged += HandleParameterControllerUnderlyingDataSourceChanged;
                // Every newly added foreground parameter is forced into Distribution sample mode,
                // whatever mode it had before. This is set after the handlers are attached.
                parameter.SampleMode = SampleMode.Distribution;
                ICompositeSessionContainerController compositeSessionContainerController = base.CompositeSessionContainerController;
                // These set-level handlers are attached once for each parameter added and detached
                // once for each parameter removed. The attach count stays balanced only while add
                // and remove events pair up.
                e.ParameterSetController.WeightedStatisticsChanged += ParameterSetControllerWeightedStatisticsChanged;
                e.ParameterSetController.IsDifferenceChanged += ParameterSetControllerIsDifferenceChanged;
                // The throttle interval is set to 100 right before the request, so this data
                // request and later ones use that interval.
                dataRequestsManager.ThrottleDataRequestsCurrentInterval = 100;
                MakeDataRequests(compositeSessionContainerController);
                // Only the new parameter goes to the statistics manager. The X-axis mapping is
                // passed only in generic X-axis mode; otherwise null is passed.
                statisticsManager.AddParameters(base.CompositeSessionContainerController, InGenericXAxisMode ? xAxisMappingInstance : null, new List<IParameterController> { parameter });
                // The redraw also sends the legend fresh data, which is needed because the new
                // trace has no data yet.
                scene.InvalidateTheDisplay(sendLegendData: true);
            }
        }

        /// <summary>
        /// Undoes the wiring done on add. Unlike the add handler, it has no background-parameter
        /// check, so it runs for every removed parameter.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            NotifyPropertyChanged("LegendAvailable");
            IParameterController parameter = e.Parameter;
            parameter.Disposed -= HandleParameterControllerDisposed;
            parameter.ColorChanged -= HandleParameterControllerColorChanged;
            parameter.ShowUnitsChanged -= HandleParamControllerShowUnitsChanged;
            parameter.SampleModeChanged -= HandleParameterControllerSampleModeChanged;
            parameter.IsSelectedChanged -= HandleParameterControllerIsSelectedChanged;
            parameter.ModelPropertyChanged -= HandleParameterControllerModelPropertyChanged;
            parameter.DistributionMaximumChanged -= HandleParamControllerDistributionChanged;
            parameter.DistributionMinimumChanged -= HandleParamControllerDistributionChanged;
            parameter.DisplayMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.DisplayMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.CriticalMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.CriticalMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.ClipTraceChanged -= HandleParameterControllerClipTraceChanged;
            parameter.ShowCriticalLimitsChanged -= HandleParameterControllerShowConditonalLimitsChanged;
            parameter.FilterTypeChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
            parameter.TrendTypeChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
            parameter.ShowWarningLimitsChanged -= HandleParameterControllerShowConditonalLimitsChanged;
            parameter.AdditionalMarkersChanged -= HandleParameterControllerAdditionalMarkersChanged;
            parameter.UnderlyingDataSourceChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
            parameter.InterpolateBetweenSamplesChanged -= HandleParameterControllerInterpolateBetweenSamplesChanged;
            parameter.YScaleModeChanged -= HandleParameterControllerYScaleModeChanged;
            parameter.FormatStringChanged -= HandleParameterControllerFormatStringChanged;
            parameter.IsAvailableChanged -= HandleParameterControllerIsAvailableChanged;
            parameter.WeightedStatisticsChanged -= HandleParameterControllerWeightedStatisticsChanged;
            parameter.IsDifferenceChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
            e.ParameterSetController.WeightedStatisticsChanged -= ParameterSetControllerWeightedStatisticsChanged;
            e.ParameterSetController.IsDifferenceChanged -= ParameterSetControllerIsDifferenceChanged;
            // Statistics are removed only while statistics are active. The add handler, by
            // contrast, adds parameters whatever this flag says.
            if (StatisticsActive)
            {
                statisticsManager.RemoveParameters(new List<IParameterController> { e.Parameter });
            }
            // Both caches are keyed by the parameter's InstanceIdentifier, so only that
            // parameter's entries are dropped.
            parameterPropertyCache.RemoveParameterFromCache(parameter.InstanceIdentifier);
            displayCache.RemoveParameterFromCache(parameter.InstanceIdentifier);
        }

        /// <summary>
        /// Marks Up and Down arrow presses as suppressed at the preview stage. Every other key
        /// passes through unchanged.
        /// </summary>
        private void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
        {
            if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
            {
                e.IsSuppressed = true;
            }
        }

        /// <summary>
        /// The new session's timebase is pushed to statistics only when a new primary session
        /// exists. Lap duration, circuit stripe setup and the zoom reset run even when the new
        /// primary session is null.
        /// </summary>
        private void HandlePrimarySessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            if (e.NewPrimaryCompositeSessionController != null)
            {
                statisticsController.UpdatePrimarySessionTimebase(e.NewPrimaryCompositeSessionController.Timebase);
            }
            SetupLapDuration();
            SetupCircuitStripe();
            sceneController.ResetZoom();
            if (ShouldDisplayUpdate())
            {
                if (StatisticsActive)
                {
                    IStatisticsController statisticsController = this.statisticsController;
                    // The null-conditional operator yields null when there is no container, and
                    // that null is what reaches the statistics refresh.
                    ICompositeSessionController primaryCompositeSession = base.CompositeSessionContainerController?.PrimaryCompositeSession;
                    IXAxisMappingInstance xAxisMapping = (InGenericXAxisMode ? xAxisMappingInstance : null);
                    statisticsController.RefreshDataStatistics(primaryCompositeSession, xAxisMapping, ParameterSetProvider.ParameterSetControllers);
                }
                // Runs whenever ShouldDisplayUpdate passes, even when statistics are inactive.
                ValidateTimebaseAndResendAllDataToControl(base.CompositeSessionContainerController);
            }
        }

        /// <summary>
        /// Statistics get the new timebase straight away. The circuit stripe is only flagged for
        /// update here, not redrawn, and only when it can be drawn.
        /// </summary>
        private void HandlePrimarySessionTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            statisticsController.UpdatePrimarySessionTimebase(e.Timebase);
            if (CanDrawCircuitStripe())
            {
                circuitStripeUpdateRequired = true;
            }
        }

        /// <summary>
        /// The long event argument is ignored. The value is read back from sceneController instead.
        /// </summary>
        private void HandleReferenceCursorStartPointChanged(object sender, long e)
        {
            ReferenceCursorStartPoint = sceneController.ReferenceCursorStartPoint;
        }

        /// <summary>
        /// Messages meant for another container are dropped. The payload's container is compared by
        /// reference, because interface types cannot overload !=.
        /// </summary>
        private void HandleReferenceCursorStartPointDragged(ReferenceCursorStartPointDragged payload)
        {
            if (!ShouldRetrieveData || base.CompositeSessionContainerController != payload.Data)
            {
                return;
            }
            ICompositeSessionController primaryCompositeSession = base.CompositeSessionContainerController?.PrimaryCompositeSession;
            if (primaryCompositeSession != null)
            {
                // The start point comes from the primary session's ReferencePoint here, not from
                // sceneController as in the handler above.
                ReferenceCursorStartPoint = primaryCompositeSession.ReferencePoint;
                IStatisticsController statisticsController = this.statisticsController;
                IXAxisMappingInstance xAxisMapping = (InGenericXAxisMode ? xAxisMappingInstance : null);
                statisticsController.RefreshDataStatistics(primaryCompositeSession, xAxisMapping, ParameterSetProvider.ParameterSetControllers);
                sceneController.SendPointDataToDisplayControl(base.CompositeSessionContainerController, InGenericXAxisMode);
            }
        }

        private void HandleSecondarySessionCompareLapChanged(SecondarySessionCompareLapChanged data)
        {
            // A compare-lap change and an offset change both trigger the same per-session refresh.
            RefreshSessionData(data.CompositeSessionKey, data.CompositeSessionContainerIdentifier);
        }

        private void HandleSecondarySessionOffsetChanged(SecondarySessionOffsetChanged data)
        {
            RefreshSessionData(data.CompositeSessionKey, data.CompositeSessionContainerIdentifier);
        }

        /// <summary>
        /// Keyboard commands reach every display. Only the view model whose InstanceIdentifier
        /// matches the input's ViewModelId acts on them, and this check is repeated in each command
        /// handler below.
        /// </summary>
        private void HandleSelectAllCommand(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                Legend.SelectAll();
            }
        }

        private void HandleSelectCrosshairCursor(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                HandleSetCursorModeCommand(CursorMode.CrossHair);
            }
        }

        private void HandleSelectedEventsMasked(SelectedEventsMasked eventIdsMasked)
        {
            // Masking is keyed by this display's scope identity, so other scopes keep their own
            // masks.
            eventFilterProvider.MaskIds(base.ScopeIdentity.Identity, eventIdsMasked.MaskedEventIds);
        }

        private void HandleSelectedEventsUnMasked(SelectedEventsUnMasked eventIdsMasked)
        {
            // Unmasks the given ids under the same scope identity used when masking.
            eventFilterProvider.UnmaskIds(base.ScopeIdentity.Identity, eventIdsMasked.UnMaskedEventIds);
        }

        private void HandleSelectGradientCursor(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                HandleSetCursorModeCommand(CursorMode.Gradient);
            }
        }

        private void HandleSelectHiddenCursor(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                // The hidden cursor command maps to CursorMode.None.
                HandleSetCursorModeCommand(CursorMode.None);
            }
        }

        private void HandleSelectValueCursor(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                HandleSetCursorModeCommand(CursorMode.Value);
            }
        }

        /// <summary>
        /// Print mode disables the display and stops here. Otherwise the handler acts only for this
        /// display's container. The legend refresh is queued for a matched container even when the
        /// processing gate below fails.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            if (IsInPrintMode)
            {
                Disable();
                return;
            }
            ICompositeSessionContainerController compositeSessionContainerController = base.CompositeSessionContainerController;
            // Lifted nullable comparison: with no container, the left side is null, which never
            // equals the loaded container's identifier, so the handler returns.
            if (((compositeSessionContainerController != null) ? new CompositeSessionContainerIdentifier?(compositeSessionContainerController.InstanceIdentifier) : null) != e.CompositeSessionContainerController.InstanceIdentifier)
            {
                return;
            }
            // Runs on the dispatcher, so the column refresh may happen after the rest of this
            // handler has finished.
            Scheduler.Schedule(base.DispatcherSchedulerProvider.Dispatcher, () =>
            {
                Legend.RefreshColumns();
            });
            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }
            SubscribeToSessionEvents(e.CompositeSessionController);
            CheckIfOverlayModeHasChanged();
            // Parameters are synced against the new session first. After that, the timebase is
            // marked invalid and both caches and pending updates are cleared. The full resend that
            // follows then revalidates the timebase and starts from empty caches.
            parameterPropertyCache.SyncAllParameters(parameterSetProvider, compositeSessionContainerController);
            Legend.UpdateParameterValues(compositeSessionContainerController);
            timebaseValidator.SetTimebaseIsValid(isValid: false);
            parameterPropertyCache.ClearCache();
            displayCache.ClearCache();
            ClearPendingUpdates();
            ValidateTimebaseAndResendAllDataToControl(compositeSessionContainerController);
            // isSessionLoaded is true only on this path. The statistics refresh sees the primary
            // session after the resend above.
            statisticsController.RefreshDataStatistics(base.CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, isSessionLoaded: true);
        }

        /// <summary>
        /// Lap duration is recalculated only when the changed session is this container's primary
        /// session. With no container or no primary session, the nullable key is null and the
        /// comparison is false.
        /// </summary>
        private void HandleSessionServiceCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            CompositeSessionKey key = e.CompositeSessionController.Key;
            CompositeSessionKey? key2 = base.CompositeSessionContainerController?.PrimaryCompositeSession?.Key;
            if (key == key2)
            {
                SetupLapDuration();
            }
        }

        /// <summary>
        /// Unlike the load handler, print mode returns here without disabling. The rest runs only
        /// for this display's container and only when ShouldDisplayUpdate passes.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            if (IsInPrintMode)
            {
                return;
            }
            ICompositeSessionContainerController compositeSessionContainerController = base.CompositeSessionContainerController;
            if (compositeSessionContainerController != null && e.CompositeSessionContainerInstanceIdentifier == compositeSessionContainerController.InstanceIdentifier && ShouldDisplayUpdate())
            {
                CheckIfOverlayModeHasChanged();
                parameterPropertyCache.SyncAllParameters(parameterSetProvider, compositeSessionContainerController);
                Legend.UpdateParameterValues(base.CompositeSessionContainerController);
                // With no primary session left, the timebase is invalidated and the display and
                // circuit stripe data are cleared. Otherwise the container's parameters are
                // resynchronised with the remaining sessions.
                if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
                {
                    timebaseValidator.SetTimebaseIsValid(isValid: false);
                    scene.ClearTheDisplay();
                    timebaseValidator.ClearCircuitStripeData();
                }
                else
                {
                    ParameterSetProvider.SynchroniseCompositeSessionContainerParameters();
                }
                Scheduler.Schedule(base.DispatcherSchedulerProvider.Dispatcher, () =>
                {
                    Legend.RefreshColumns();
                    // On the dispatcher, an active reference cursor is switched off only when no
                    // primary session remains and the container is not in compare mode.
                    if (!IsPrimaryCompositeSessionAvailable(compositeSessionContainerController) && compositeSessionContainerController?.InCompareMode == false && IsReferenceCursorActive)
                    {
                        UpdateReferenceCursorState(enabled: false);
                    }
                });
            }
        }

        /// <summary>
        /// Runs for every unloading session, with no container check. Print mode disables the
        /// display first, and unsubscribing still happens afterward.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs e)
        {
            if (IsInPrintMode)
            {
                Disable();
            }
            UnsubscribeFromSessionEvents(e.CompositeSessionController);
        }

        /// <summary>
        /// The lap start time, duration and distance are reset for any closed live session, before
        /// the processing gate. Point data and a redraw follow only when the gate passes, and the
        /// redraw sends no legend data.
        /// </summary>
        private void HandleSessionServiceLiveSessionClosed(object sender, SessionSummaryEventArgs e)
        {
            CurrentLapStartTime = null;
            LapDuration = 0L;
            LapDistance = 0L;
            ICompositeSessionContainerController compositeSessionContainerController = base.CompositeSessionContainerController;
            if (ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                sceneController.SendPointDataToDisplayControl(compositeSessionContainerController, InGenericXAxisMode);
                scene.InvalidateTheDisplay(sendLegendData: false);
            }
        }

        private void HandleSessionServiceOnNewDataArrived(object sender, CompositeSessionNewDataArrivedEventArgs e)
        {
            // New data from any session triggers a data request with a null container argument,
            // unlike the add handler, which passes the current container.
            MakeDataRequests(null);
        }

        private void HandleSetAllowHistoricReplay(SetWaveformAllowHistoricReplay payload)
        {
            // Copies the flag from the message payload.
            AllowHistoricReplay = payload.Data;
        }

        /// <summary>
        /// A null page identifier applies the mapping to every display. Otherwise only a display
        /// whose parent identity matches the identifier acts, using case-sensitive ordinal string
        /// equality.
        /// </summary>
        private void HandleSetAxisMapping(SetXAxisMapping payload)
        {
            IXAxisMappingAdapter mapping = payload.Data.XAxisMappingAdapter;
            string pageIdentifier = payload.Data.PageIdentifier;
            if (pageIdentifier == null || pageIdentifier.Equals(base.Display.ParentIdentity))
            {
                // Adapters are compared by reference. An unchanged adapter is ignored, and a new
                // one is processed on the task pool rather than the dispatcher.
                if (xAxisMappingAdapter != mapping)
                {
                    Scheduler.Schedule(((ISchedulerProvider)base.DispatcherSchedulerProvider).TaskPool, () =>
                    {
                        ProcessNewXAxisMapping(mapping);
                    });
                }
            }
        }

        private void HandleSetCursorModeCommand(CursorMode cursorMode)
        {
            CursorMode = cursorMode;
        }

        /// <summary>
        /// Both arguments are ignored, and no ViewModelId check is made.
        /// </summary>
        private void HandleSetZeroTimeReferenceCommand(object arg1, KeyInputInfo arg2)
        {
            SetZeroDifferenceTime();
        }

        /// <summary>
        /// The toggle is gated on IsActive rather than a ViewModelId match, so any active instance
        /// flips its debug view.
        /// </summary>
        private void HandleShowDebug(object sender, KeyInputInfo keyInputInfo)
        {
            if (IsActive)
            {
                ShowDebug = !ShowDebug;
            }
        }

        private void HandleShowDeltaStatistics(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                // Toggles only the delta statistic, for the matching view model.
                ToggleShowStatisticsDelta();
            }
        }

        private void HandleShowDockingArea(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                // Opens the docking area only on the view model the key input was aimed at.
                ShowDockingArea();
            }
        }

        private void HandleShowMaximumStatistics(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                ToggleShowStatisticsMax();
            }
        }

        private void HandleShowMeanStatistics(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                ToggleShowStatisticsMean();
            }
        }

        private void HandleShowMinimumStatistics(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                ToggleShowStatisticsMin();
            }
        }

        /// <summary>
        /// The scatterplot command is gated on the display being selected rather than on a
        /// ViewModelId match.
        /// </summary>
        private void HandleShowScatterplot(object arg1, KeyInputInfo arg2)
        {
            if (base.Display.IsSelected)
            {
                ExecuteShowScatterplotCommand();
            }
        }

        private void HandleShowStatistics(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                // Toggles the statistics display as a whole. The handlers around it toggle single
                // statistics such as min, max, mean and standard deviation.
                ToggleShowStatistics();
            }
        }

        private void HandleShowStdDevStatistics(object sender, KeyInputInfo inputInfo)
        {
            if (inputInfo.ViewModelId == base.InstanceIdentifier)
            {
                ToggleShowStatisticsStdDev();
            }
        }

        /// <summary>
        /// Only raises the shutdown flag; no cleanup happens here.
        /// </summary>
        private void HandleShutdownDown()
        {
            shutDownInProgress = true;
        }
    }
}
