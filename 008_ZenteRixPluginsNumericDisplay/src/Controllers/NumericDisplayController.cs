using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Status;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using ZenteRix.Plugins.NumericDisplay.Models;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;
namespace ZenteRix.Plugins.NumericDisplay.Controllers;

/// <summary>
/// Every state change is funnelled through the work queue rather than applied in public methods.
/// The session event handlers, AddParameter and RemoveParameter only enqueue work, and the
/// processors registered in CreateProcessors do the actual reads and writes of the model, isLive
/// and shouldRetrieveData.
/// </summary>
internal sealed class NumericDisplayController : DisposableBase, INumericDisplayController
{
    /// <summary>
    /// Each work id is static and is generated fresh each time the type loads. All controller
    /// instances therefore share the same ids, and the ids only mean something within the current
    /// run.
    /// </summary>
    internal static readonly Guid UpdateFrequencyHertzWorkId = Guid.NewGuid();
    internal static readonly Guid SetViewWorkId = Guid.NewGuid();

    internal static readonly Guid CopyToClipboardWorkId = Guid.NewGuid();
    internal static readonly Guid ContextMenuCopyToClipboardWorkId = Guid.NewGuid();
    internal static readonly Guid SnapshotToDataFileFromContextMenuWorkId = Guid.NewGuid();
    internal static readonly Guid SendDisplayPropertiesToDisplayWorkId = Guid.NewGuid();
    internal static readonly Guid SelectAllWorkId = Guid.NewGuid();
    internal static readonly Guid SessionServiceCompositeSessionUnloadedWorkId = Guid.NewGuid();
    internal static readonly Guid SyncDisplayItemHelperWorkId = Guid.NewGuid();
    internal static readonly Guid SyncDisplayItemHelperAndSendDataToDisplayWorkId = Guid.NewGuid();
    internal static readonly Guid SyncDisplayItemHelperAndUpdateDisplayWorkId = Guid.NewGuid();
    internal static readonly Guid NotifyShouldRetrieveDataChangedWorkId = Guid.NewGuid();
    internal static readonly Guid CompositeSessionContainerChangedWorkId = Guid.NewGuid();
    internal static readonly Guid UpdateUiWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextNameAlignmentWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextValueAlignmentWorkId = Guid.NewGuid();
    internal static readonly Guid SendStatusBarErrorMessageWorkId = Guid.NewGuid();

    internal static readonly Guid SetParametersTextUseSingleColourWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextApplyWarningColourToTextWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextApplyCriticalColourToTextWorkId = Guid.NewGuid();
    internal static readonly Guid SetDisplayBackgroundColourApplyWarningAndCriticalWorkId = Guid.NewGuid();
    internal static readonly Guid SetParameterBackgroundColourUseParameterForegroundColourWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowNameWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowDescriptionWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowStatusIndicatorWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowValueWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowUnitsWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowSignsWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowCriticalIndicatorWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowWarningIndicatorWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowUpIndicatorWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextShowDownIndicatorWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersValueFormattingShowLeadingHexZeroXWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextFontFamilyWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextFontUseFixedSizeWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextFontUserSelectedFixedSizeWorkId = Guid.NewGuid();
    internal static readonly Guid SetDisplayShowGridWorkId = Guid.NewGuid();
    internal static readonly Guid SetDisplayGridColourWorkId = Guid.NewGuid();
    internal static readonly Guid SetPaddingColumnsWorkId = Guid.NewGuid();
    internal static readonly Guid SetPaddingDisplayBorderWorkId = Guid.NewGuid();
    internal static readonly Guid SetPaddingDisplayItemWorkId = Guid.NewGuid();
    internal static readonly Guid ParameterControllerNameChangedWorkId = Guid.NewGuid();
    internal static readonly Guid ParamControllerColorChangedWorkId = Guid.NewGuid();
    internal static readonly Guid ParamControllerDisplayMaxMinChangedWorkId = Guid.NewGuid();
    internal static readonly Guid ParamControllerUnitsChangedWorkId = Guid.NewGuid();
    internal static readonly Guid ParameterControllerFormatStringChangedWorkId = Guid.NewGuid();
    internal static readonly Guid ParameterControllerIsAvailableChangedWorkId = Guid.NewGuid();
    internal static readonly Guid ParameterControllerIsSelectedChangedWorkId = Guid.NewGuid();
    internal static readonly Guid RefreshViewWorkId = Guid.NewGuid();
    internal static readonly Guid RemoveSelectedParametersWorkId = Guid.NewGuid();
    internal static readonly Guid SelectNextParameterWorkId = Guid.NewGuid();
    internal static readonly Guid SetBackgroundColorWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersColourCriticalWorkId = Guid.NewGuid();
    internal static readonly Guid SetParametersTextSingleColourWorkId = Guid.NewGuid();

    internal static readonly Guid SetParametersColourWarningWorkId = Guid.NewGuid();
    internal static readonly Guid SetSelectedItemsBackgroundColourWorkId = Guid.NewGuid();
    internal static readonly Guid SetSelectedItemsForegroundColourWorkId = Guid.NewGuid();
    internal static readonly Guid SetSelectedItemsUseParameterForegroundColourWorkId = Guid.NewGuid();

    internal static readonly Guid SelectParameterWorkId = Guid.NewGuid();

    /// <summary>
    /// These two ids are private because only this class enqueues them: the session event handlers
    /// use the first, and RequestClearDisplayIfNotUpdating uses the second.
    /// </summary>
    private static readonly Guid ProcessIsLiveChangedWorkId = Guid.NewGuid();
    private static readonly Guid ProcessClearDisplayIfNotUpdatingWorkId = Guid.NewGuid();

    /// <summary>
    /// Replace removes every match in the formatted text. For example, "0x1F" becomes "1F", and
    /// "0X00FF" becomes "00FF".
    /// </summary>
    private readonly Regex regexRemoveLeadingOx = new(@"0x|0X", RegexOptions.Compiled);
    /// <summary>
    /// Added to the primary session point before sampling. For example, a point of 5000 is sampled
    /// at 5001.
    /// </summary>
    public const int PreviousSampleForwardTimeOffset = 1;

    /// <summary>
    /// Passed unchanged as the status indicator text with every sample update sent to the display
    /// item helper.
    /// </summary>
    private const string SampleStatusIndicator = "=";
    private readonly IClipboardService clipboardService;
    private readonly AddParameterController addParameterController;
    private readonly ILogger logger;

    /// <summary>
    /// The add, clear and remove sub-controllers are all built around the same displayItemHelper.
    /// Because of that, their changes and this controller's updates act on the same set of display
    /// items.
    /// </summary>
    private readonly ClearDisplayController clearDisplayController;
    private readonly Models.NumericProperties model;
    private readonly IParameterDisplayItemHelper displayItemHelper;
    private readonly IParameterSetProvider parameterSetProvider;
    private readonly RemoveParameterController removeParameterController;
    private readonly ISignalBus signalBus;
    private readonly ISnapshotHelper snapshotHelper;
    private readonly IWorkThrottlerFactory workThrottlerFactory;
    /// <summary>
    /// Replaced on each CompositeSessionContainerChanged work item. It is null until the first one
    /// arrives, which makes IsPrimaryCompositeSessionAvailable return false.
    /// </summary>
    private ICompositeSessionContainerController compositeSessionContainerController;
    /// <summary>
    /// Set only in Initialise. Every Request helper and every handler that enqueues follow-up work
    /// depends on this field being non-null.
    /// </summary>
    private IWorkQueue workQueue;
    /// <summary>
    /// Created in CreateProcessors with a 0.1 second interval. ProcessSetUpdateFrequencyHertzWork
    /// later changes the interval to match the chosen refresh rate.
    /// </summary>
    private IWorkThrottler workThrottler;
    /// <summary>
    /// False until a NotifyShouldRetrieveDataChanged work item sets it. While it is false,
    /// ShouldDisplayUpdate fails, so filtered display work is dropped.
    /// </summary>
    private bool shouldRetrieveData;
    /// <summary>
    /// Passed to TryGetSampleDataValue for each sample read. It is written by the IsLiveChanged
    /// processor and by ProcessCompositeSessionContainerChangedWork.
    /// </summary>
    private bool isLive;

    /// <summary>
    /// Only stores the dependencies and builds the sub-controllers. No processor exists and no
    /// queue is known until CreateProcessors and Initialise are called.
    /// </summary>
    public NumericDisplayController(IClipboardService clipboardService, IParameterDisplayItemHelper displayItemHelper, ILogger logger, IParameterSetProvider parameterSetProvider, ISignalBus signalBus, IWorkThrottlerFactory workThrottlerFactory, INumericProperties viewModelProperties, ISnapshotHelper snapshotHelper)
    {
        this.clipboardService = clipboardService;
        this.displayItemHelper = displayItemHelper;
        this.logger = logger;
        this.parameterSetProvider = parameterSetProvider;
        this.signalBus = signalBus;
        this.workThrottlerFactory = workThrottlerFactory;
        this.snapshotHelper = snapshotHelper;
        // The model is built from the view-model properties. The Process handlers change it, and
        // SendDisplayPropertiesToDisplay reads it back.
        model = new Models.NumericProperties(viewModelProperties);
        addParameterController = new AddParameterController(displayItemHelper);
        clearDisplayController = new ClearDisplayController(displayItemHelper);
        removeParameterController = new RemoveParameterController(displayItemHelper);
    }

    /// <summary>
    /// The state-changed, PrimaryCompositeSessionChanged and CompositeSessionRemoved handlers are
    /// all removed here, so no subscription stays attached to the last controller after dispose.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
        if (compositeSessionContainerController != null)
        {
            compositeSessionContainerController.PrimaryCompositeSessionStateChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
            compositeSessionContainerController.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
            compositeSessionContainerController.CompositeSessionRemoved -= HandleCompositeSessionContainerControllerCompositeSessionRemoved;
        }
    }

    /// <summary>
    /// Registers every handler on the given queue. This parameter hides the workQueue field, which
    /// stays null until Initialise assigns it, so a handler that enqueues through the field fails
    /// if work runs before Initialise.
    /// </summary>
    public void CreateProcessors(IWorkQueue workQueue)
    {
        // The throttler has to exist before the refresh-rate processor runs, because that
        // processor writes its UpdateInterval.
        workThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromSeconds(0.1));
        // The add and remove sub-controllers receive the queue directly. They can enqueue their
        // own ProcessParameter work, registered at the end of this method.
        addParameterController.Initialize(workQueue);
        removeParameterController.Initialize(workQueue);
        workQueue.AddProcessor<AutoDataRefreshRatesHz>(UpdateFrequencyHertzWorkId, (_, rate) => ProcessSetUpdateFrequencyHertzWork(rate));
        workQueue.AddProcessor<INumericDisplayView>(SetViewWorkId, (_, view) => ProcessSetViewWork(view));

        workQueue.AddProcessor<ParameterTextAlignmentOptions>(SetParametersTextNameAlignmentWorkId, (_, value) => ProcessSetParametersTextNameAlignmentWork(value));
        workQueue.AddProcessor<ParameterTextAlignmentOptions>(SetParametersTextValueAlignmentWorkId, (_, value) => ProcessSetParametersTextValueAlignmentWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextUseSingleColourWorkId, (_, value) => ProcessSetParametersTextUseSingleColourWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextApplyWarningColourToTextWorkId, (_, value) => ProcessSetParametersTextApplyWarningColourToTextWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextApplyCriticalColourToTextWorkId, (_, value) => ProcessSetParametersTextApplyCriticalColourToTextWork(value));
        workQueue.AddProcessor<bool>(SetDisplayBackgroundColourApplyWarningAndCriticalWorkId, (_, value) => ProcessSetDisplayBackgroundColourApplyWarningAndCriticalWork(value));
        workQueue.AddProcessor<bool>(SetParameterBackgroundColourUseParameterForegroundColourWorkId,
            (_, value) => ProcessSetParameterBackgroundColourUseParameterForegroundColourWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowNameWorkId, (_, value) => ProcessSetParametersTextShowNameWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowDescriptionWorkId, (_, value) => ProcessSetParametersTextShowDescriptionWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowStatusIndicatorWorkId, (_, value) => ProcessSetParametersTextShowStatusIndicatorWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowValueWorkId, (_, value) => ProcessSetParametersTextShowValueWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowUnitsWorkId, (_, value) => ProcessSetParametersTextShowUnitsWork(value));
        // Unlike the other show-flag settings, the sign flag runs on the task pool. Its handler
        // loops over the available parameter controllers and then requests a data update.
        workQueue.AddTaskPoolProcessor<bool>(SetParametersTextShowSignsWorkId, (_, value) => ProcessShowSignsPropertyChangedWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowCriticalIndicatorWorkId, (_, value) => ProcessSetParametersTextShowCriticalIndicatorWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowWarningIndicatorWorkId, (_, value) => ProcessSetParametersTextShowWarningIndicatorWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowUpIndicatorWorkId, (_, value) => ProcessSetParametersTextShowUpIndicatorWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextShowDownIndicatorWorkId, (_, value) => ProcessSetParametersTextShowDownIndicatorWork(value));
        // The hex prefix setting changes value text rather than layout. ProcessUpdateViewWork is
        // therefore passed as the trailing action here, as it is for the parameter-controller
        // changes below.
        workQueue.AddProcessor<bool>(SetParametersValueFormattingShowLeadingHexZeroXWorkId, (_, value) => ProcessSetParametersValueFormattingShowLeadingHexZeroXWork(value), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<string>(SetParametersTextFontFamilyWorkId, (_, value) => ProcessSetParametersTextFontFamilyWork(value));
        workQueue.AddProcessor<bool>(SetParametersTextFontUseFixedSizeWorkId, (_, value) => ProcessSetParametersTextFontUseFixedSizeWork(value));
        workQueue.AddProcessor<int>(SetParametersTextFontUserSelectedFixedSizeWorkId, (_, value) => ProcessSetParametersTextFontUserSelectedFixedSizeWork(value));
        workQueue.AddProcessor<bool>(SetDisplayShowGridWorkId, (_, value) => ProcessSetDisplayShowGridWork(value));
        workQueue.AddProcessor<string>(SetDisplayGridColourWorkId, (_, value) => ProcessSetDisplayGridColourWork(value));
        workQueue.AddProcessor<int>(SetPaddingColumnsWorkId, (_, value) => ProcessSetPaddingColumnsWork(value));
        workQueue.AddProcessor<Thickness>(SetPaddingDisplayBorderWorkId, (_, value) => ProcessSetPaddingDisplayBorderWork(value));
        workQueue.AddProcessor<Thickness>(SetPaddingDisplayItemWorkId, (_, value) => ProcessSetPaddingDisplayItemWork(value));

        workQueue.AddProcessor<AtlasColor>(SetBackgroundColorWorkId, (_, value) => ProcessSetBackgroundColorWork(value));
        workQueue.AddProcessor<string>(SetParametersColourCriticalWorkId, (_, value) => ProcessSetParametersColourCriticalWork(value));
        workQueue.AddProcessor<string>(SetParametersTextSingleColourWorkId, (_, value) => ProcessSetParametersTextSingleColourWork(value));
        workQueue.AddProcessor<string>(SetParametersColourWarningWorkId, (_, value) => ProcessSetParametersColourWarningWork(value));
        workQueue.AddProcessor<string>(SetSelectedItemsBackgroundColourWorkId, (_, value) => ProcessSetSelectedItemsBackgroundColourWork(value));
        workQueue.AddProcessor<string>(SetSelectedItemsForegroundColourWorkId, (_, value) => ProcessSetSelectedItemsForegroundColourWork(value));
        workQueue.AddProcessor<bool>(SetSelectedItemsUseParameterForegroundColourWorkId, (_, value) => ProcessSetSelectedItemsUseParameterForegroundColourWork(value));

        // Both clipboard copies run on dispatcher processors, while the snapshot to a data file
        // runs on the task pool.
        workQueue.AddDispatcherProcessor(CopyToClipboardWorkId, _ => ProcessCopyToClipboardWork());
        workQueue.AddDispatcherProcessor<bool>(ContextMenuCopyToClipboardWorkId, (_, copySelectedItems) => ProcessContextMenuCopyToClipboardWork(copySelectedItems));
        workQueue.AddTaskPoolProcessor<string>(SnapshotToDataFileFromContextMenuWorkId, (_, displayTitle) => ProcessSnapshotToDataFileFromContextMenuWork(displayTitle));

        // The bool payload decides whether the filter applies. With true, the resend is discarded
        // when ShouldDisplayUpdate fails; with false, as sent by the background colour handler, it
        // always runs.
        workQueue.AddTaskPoolProcessor<bool>(SendDisplayPropertiesToDisplayWorkId, (_, _) => SendDisplayPropertiesToDisplay(), (_, apply) => FilterWorkBasedOnShouldDisplayUpdate(apply));
        workQueue.AddTaskPoolProcessor(SelectAllWorkId, _ => ProcessSelectAllWork());
        // This passes only when the display can update but processing cannot run. In that case it
        // queues a clear of the display.
        workQueue.AddTaskPoolProcessor(SessionServiceCompositeSessionUnloadedWorkId, _ => ProcessSessionServiceCompositeSessionUnloadedWork(), _ => ShouldProcessSessionServiceCompositeSessionUnloadedWork());
        // A plain sync is discarded while the add or remove sub-controller still has pending work,
        // so it does not run against a half-updated item set.
        workQueue.AddTaskPoolProcessor(SyncDisplayItemHelperWorkId, _ => ProcessSyncDisplayItemHelperWork(), _ => IsBusyDiscardFilter());
        workQueue.AddTaskPoolProcessor(SyncDisplayItemHelperAndSendDataToDisplayWorkId, _ => ProcessSyncDisplayItemHelperAndSendDataToDisplayWork(), postExecute: new Action(ProcessUpdateViewWork));
        workQueue.AddTaskPoolProcessor(SyncDisplayItemHelperAndUpdateDisplayWorkId, _ => ProcessSyncDisplayItemHelperAndUpdateDisplayWork());
        workQueue.AddProcessor<IParameterController>(ParameterControllerNameChangedWorkId, (_, pc) => ProcessParameterControllerNameChangedWork(pc), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<IParameterController>(ParamControllerColorChangedWorkId, (_, pc) => ProcessParameterControllerColorChangedWork(pc), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<IParameterController>(ParamControllerDisplayMaxMinChangedWorkId, (_, pc) => ProcessParameterControllerDisplayMaxMinChangedWork(pc), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<IParameterController>(ParamControllerUnitsChangedWorkId, (_, pc) => ProcessParameterControllerUnitsChangedWork(pc), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<IParameterController>(ParameterControllerFormatStringChangedWorkId, (_, pc) => ProcessParameterControllerFormatStringChangedWork(pc), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<IParameterController>(ParameterControllerIsAvailableChangedWorkId, (_, pc) => ProcessParameterControllerIsAvailableChangedWork(pc), null, new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<IParameterController>(ParameterControllerIsSelectedChangedWorkId, (_, pc) => ProcessParameterControllerIsSelectedChangedWork(pc), null, new Action(ProcessUpdateViewWork));

        // A refresh always applies the ShouldDisplayUpdate filter. After a successful resend,
        // RefreshViewPostProcessingWork refreshes the helper's view and requests a data pass.
        workQueue.AddTaskPoolProcessor(RefreshViewWorkId, _ => SendDisplayPropertiesToDisplay(), _ => FilterWorkBasedOnShouldDisplayUpdate(true), new Action(RefreshViewPostProcessingWork));

        // If the provider has no set controllers, removal work is discarded before it reaches the
        // handler.
        workQueue.AddTaskPoolProcessor(RemoveSelectedParametersWorkId, _ => ProcessRemoveSelectedParametersWork(), _ => ParameterSetProviderHasParameterSetControllers());
        // Keyboard navigation is dropped unless full display processing can execute. The payload
        // true forces the filter on.
        workQueue.AddTaskPoolProcessor<bool>(SelectNextParameterWorkId, (_, up) => ProcessSelectNextParameterWork(up), (_, _) => FilterWorkBasedOnShouldDisplayProcessingExecute(true));
        // The four payload values are the instance id, forceShow, ctrl state and shift state. This
        // work has no filter.
        workQueue.AddTaskPoolProcessor<Guid, bool, bool, bool>(SelectParameterWorkId, (_, id, forceShow, ctrl, shift) => ProcessSelectParameterWork(id, forceShow, ctrl, shift));

        workQueue.AddTaskPoolProcessor<bool>(NotifyShouldRetrieveDataChangedWorkId, (_, value) => ProcessNotifyShouldRetrieveDataChangedWork(value));
        workQueue.AddTaskPoolProcessor<ICompositeSessionContainerController>(CompositeSessionContainerChangedWorkId, (_, value) => ProcessCompositeSessionContainerChangedWork(value));

        // UpdateUi is the throttled data pass. Its bool payload chooses whether to apply the
        // processing filter, and ProcessUpdateViewWork follows it. The Request helpers send false
        // and rely on UpdateParameterSampleValues checking the same condition itself.
        workQueue.AddTaskPoolProcessor<bool>(UpdateUiWorkId, (_, _) => ProcessNumericDisplayDataRefreshWork(), workThrottler, (_, applyFilter) => FilterWorkBasedOnShouldDisplayProcessingExecute(applyFilter), new Action(ProcessUpdateViewWork));
        workQueue.AddProcessor<string>(SendStatusBarErrorMessageWorkId, (_, message) => ProcessSendStatusBarErrorMessageWork(message));
        workQueue.AddProcessor<bool>(ProcessIsLiveChangedWorkId, (_, isLive) => ProcessIsLiveChangedWork(isLive));
        workQueue.AddTaskPoolProcessor(ProcessClearDisplayIfNotUpdatingWorkId, _ => ClearDisplayIfNotUpdating());

        // Only add work is registered as Sequential, so queued parameter additions are processed
        // one after another.
        workQueue.AddProcessor(AddParameterController.ProcessParameterWorkId, _ => addParameterController.ProcessParameter(), null, null, ProcessingMode.Sequential);
        workQueue.AddTaskPoolProcessor(ClearDisplayController.ClearDisplayWorkId, _ => clearDisplayController.Execute());
        workQueue.AddProcessor(RemoveParameterController.ProcessParameterWorkId, _ => removeParameterController.ProcessParameter());
    }

    /// <summary>
    /// Adding and removing are deferred: the controller is handed to the sub-controller, which
    /// queues its own ProcessParameter work.
    /// </summary>
    public void AddParameter(IParameterController parameterController)
    {
        addParameterController.Enqueue(parameterController);
    }

    public void RemoveParameter(IParameterController parameterController)
    {
        removeParameterController.Enqueue(parameterController);
    }

    /// <summary>
    /// Copies the common properties into the model before storing the queue. It then enqueues the
    /// refresh-rate work so that the throttler interval follows the model's rate instead of the 0.1
    /// second default.
    /// </summary>
    public void Initialise(CommonNumericProperties commonNumericProperties, IWorkQueue workQueue)
    {
        model.UpdateProperties(commonNumericProperties);
        this.workQueue = workQueue;
        this.workQueue.Enqueue(UpdateFrequencyHertzWorkId, model.AutoDataRefreshRateHz);
    }

    /// <summary>
    /// True while either the add or the remove sub-controller reports pending work.
    /// IsBusyDiscardFilter uses it to drop plain sync requests.
    /// </summary>
    internal bool BusyWorking()
    {
        return addParameterController.PendingWork() || removeParameterController.PendingWork();
    }

    private void RequestClearDisplayIfNotUpdating()
    {
        workQueue.Enqueue(ProcessClearDisplayIfNotUpdatingWorkId);
    }

    /// <summary>
    /// Sends false so that the UpdateUi filter is skipped. The data pass still returns early when
    /// processing cannot execute.
    /// </summary>
    private void RequestDisplayUpdate()
    {
        workQueue.Enqueue(UpdateUiWorkId, false);
    }

    /// <summary>
    /// By default the resend is filtered on ShouldDisplayUpdate. Only the background colour handler
    /// passes false.
    /// </summary>
    private void RequestSendDisplayPropertiesToDisplay(bool applyFilter = true)
    {
        workQueue.Enqueue(SendDisplayPropertiesToDisplayWorkId, applyFilter);
    }

    /// <summary>
    /// There are three click modes. A plain click forces the target on or toggles it and deselects
    /// all other entries. Ctrl toggles only the target. Shift selects the target and then makes the
    /// selection one contiguous block from the first to the last selected entry. With both keys,
    /// the ctrl toggle runs first and the shift branch then sets the target on. Toggles read the
    /// set controller's IsSelected and write the primary's.
    /// </summary>
    private void ProcessSelectParameterWork(Guid instanceIdentifier, bool forceShow, bool ctrlKeyPressed, bool shiftKeyPressed)
    {
        var parameterSetControllers = parameterSetProvider.ParameterSetControllers;
        // Keep track of our first select. For example, if we have a selected state of
        // [ F T F T F T F T ] and the user ctrl click the 1st item the state would become
        // [ T T F T F T F T ]. When we finish we have the range [ 0 1 ]so we do not need to
        // change any of the items in our rage, and everything else needs to be de-selected to give us
        // [ T T F F F F F F ].
        int firstSelectedIndex = -1;
        // Same as above, but we need to keep track of the last selected item that we find for
        // this range. If nothing above or below us is selected our first and last selected indexes
        // will match. If we are at the end of the list and have a range like [ T T F F F x ] where
        // our new item is x, we need to de-select items 2,3, and 4 to give us a new range [ T T F F F T ]
        // that has boundaries of 0 and 5.
        int lastSelectedIndex = -1;
        for (int i = 0; i < parameterSetControllers.Count; i++)
        {
            // Entries are visited in provider order. For the shift branch, that order defines the
            // indexes of the range.
            var aParameterController = parameterSetControllers[i];

            if (!ctrlKeyPressed && !shiftKeyPressed)
            {
                // Entries without a Primary are skipped for the target, but the else branch still
                // clears IsSelected on every other entry through the set controller itself.
                if (aParameterController.InstanceIdentifier == instanceIdentifier)
                {
                    if (aParameterController.Primary != null)
                    {
                        if (forceShow)
                        {
                            aParameterController.Primary.IsSelected = true;
                        }
                        else
                        {
                            aParameterController.Primary.IsSelected = !aParameterController.IsSelected;
                        }
                    }
                }
                else
                {
                    aParameterController.IsSelected = false;
                }
            }

            // Ctrl leaves all other entries as they were. For example, [T F T] with a ctrl click
            // on the middle entry becomes [T T T].
            if (ctrlKeyPressed && aParameterController.Primary != null && aParameterController.InstanceIdentifier == instanceIdentifier)
            {
                aParameterController.Primary.IsSelected = !aParameterController.IsSelected;
            }

            // Shift range example: [F T F F x F] with a shift click on x at index 4 gives first=1
            // and last=4. The second pass then produces [F T T T T F].
            if (shiftKeyPressed && aParameterController.Primary != null)
            {
                if (aParameterController.InstanceIdentifier == instanceIdentifier)
                {
                    aParameterController.Primary.IsSelected = true;
                }

                if (firstSelectedIndex == -1 && aParameterController.Primary.IsSelected)
                {
                    // Set the firstSelectedIndex only once, on the first item we find that is
                    // selected. This sets the index for the beginning of our range.
                    firstSelectedIndex = i;
                }

                if (aParameterController.Primary.IsSelected)
                {
                    // Continually update our lastSelectedIndex. This works for both forward and
                    // reverse ranges because we set the selected state on all values between the
                    // firstSelectedIndex and our LastSelectedIndex at the end of our loop.
                    lastSelectedIndex = i;
                }
            }
        }

        // If no entry with a Primary ended up selected, both indexes stay -1 and the range pass is
        // skipped.
        if (shiftKeyPressed && firstSelectedIndex != -1 && lastSelectedIndex != -1)
        {
            // Continue our loop above to set items in our range to selected state and items outside
            // our range to the deselected state.
            for (int i = 0; i < parameterSetControllers.Count; i++)
            {
                var aParameterController = parameterSetControllers[i];
                if (aParameterController.Primary != null)
                {
                    // Bounds are inclusive, so the first and last selected entries stay selected.
                    if (i >= firstSelectedIndex && i <= lastSelectedIndex)
                    {
                        aParameterController.Primary.IsSelected = true;
                    }
                    else
                    {
                        aParameterController.Primary.IsSelected = false;
                    }
                }
            }
        }

        // forceShow also opens the selected parameter's properties once the selection has been
        // applied.
        if (forceShow)
        {
            model.ShowSelectedParameterProperties();
        }
    }

    /// <summary>
    /// Only the stored flag changes. The next sample read passes it to TryGetSampleDataValue.
    /// </summary>
    private void ProcessIsLiveChangedWork(bool isLive)
    {
        this.isLive = isLive;
    }

    /// <summary>
    /// This and the following setters write one model property and then queue a filtered resend of
    /// the whole DisplayProperties snapshot, so the view always receives every setting together.
    /// </summary>
    private void ProcessSetSelectedItemsUseParameterForegroundColourWork(bool value)
    {
        model.SelectedItemsUseParameterForegroundColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetSelectedItemsForegroundColourWork(string value)
    {
        model.SelectedItemsForegroundColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetSelectedItemsBackgroundColourWork(string value)
    {
        model.SelectedItemsBackgroundColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersColourWarningWork(string value)
    {
        model.ParametersColourWarning = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextSingleColourWork(string value)
    {
        model.ParametersTextSingleColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersColourCriticalWork(string value)
    {
        model.ParametersColourCritical = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    /// <summary>
    /// The background colour resend is queued with the filter off. It reaches the view even when
    /// ShouldDisplayUpdate fails, provided a view exists.
    /// </summary>
    private void ProcessSetBackgroundColorWork(AtlasColor value)
    {
        model.BackgroundColor = value;
        RequestSendDisplayPropertiesToDisplay(false);
    }

    private void ProcessSetPaddingDisplayItemWork(Thickness value)
    {
        model.PaddingDisplayItem = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetPaddingDisplayBorderWork(Thickness value)
    {
        model.PaddingDisplayBorder = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetPaddingColumnsWork(int value)
    {
        model.PaddingColumns = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetDisplayGridColourWork(string value)
    {
        model.DisplayGridColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetDisplayShowGridWork(bool value)
    {
        model.DisplayShowGrid = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextFontUserSelectedFixedSizeWork(int value)
    {
        model.ParametersTextFontUserSelectedFixedSize = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextFontUseFixedSizeWork(bool value)
    {
        model.ParametersTextFontUseFixedSize = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextFontFamilyWork(string value)
    {
        model.ParametersTextFontFamily = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    /// <summary>
    /// The hex prefix only changes how sample values are formatted, so this queues a data pass
    /// instead of a properties resend.
    /// </summary>
    private void ProcessSetParametersValueFormattingShowLeadingHexZeroXWork(bool value)
    {
        model.ParametersValueFormattingShowLeadingHexZeroX = value;
        workQueue.Enqueue(UpdateUiWorkId, false);
    }

    private void ProcessSetParametersTextShowDownIndicatorWork(bool value)
    {
        model.ParametersTextShowDownIndicator = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowUpIndicatorWork(bool value)
    {
        model.ParametersTextShowUpIndicator = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowWarningIndicatorWork(bool value)
    {
        model.ParametersTextShowWarningIndicator = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowCriticalIndicatorWork(bool value)
    {
        model.ParametersTextShowCriticalIndicator = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowUnitsWork(bool value)
    {
        model.ParametersTextShowUnits = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowValueWork(bool value)
    {
        model.ParametersTextShowValue = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowStatusIndicatorWork(bool value)
    {
        model.ParametersTextShowStatusIndicator = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowDescriptionWork(bool value)
    {
        model.ParametersTextShowDescription = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextShowNameWork(bool value)
    {
        model.ParametersTextShowName = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParameterBackgroundColourUseParameterForegroundColourWork(bool value)
    {
        model.ParameterBackgroundColourUseParameterForegroundColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetDisplayBackgroundColourApplyWarningAndCriticalWork(bool value)
    {
        model.DisplayBackgroundColourApplyWarningAndCritical = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextApplyCriticalColourToTextWork(bool value)
    {
        model.ParametersTextApplyCriticalColourToText = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextApplyWarningColourToTextWork(bool value)
    {
        model.ParametersTextApplyWarningColourToText = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextUseSingleColourWork(bool value)
    {
        model.ParametersTextUseSingleColour = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextValueAlignmentWork(ParameterTextAlignmentOptions value)
    {
        model.ParametersTextValueAlignment = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    private void ProcessSetParametersTextNameAlignmentWork(ParameterTextAlignmentOptions value)
    {
        model.ParametersTextNameAlignment = value;
        RequestSendDisplayPropertiesToDisplay();
    }

    /// <summary>
    /// Every message sent through this work is reported with the Error state.
    /// </summary>
    private void ProcessSendStatusBarErrorMessageWork(string message)
    {
        signalBus.SendStatusMessage(message, StatusMessageState.Error);
    }

    /// <summary>
    /// The model is updated before the gate, so later formatting uses the new sign setting even
    /// when no display processing happens now.
    /// </summary>
    private void ProcessShowSignsPropertyChangedWork(bool value)
    {
        model.ParametersTextShowSigns = value;
        if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;
        // Null or unavailable controllers are skipped. The max/min text is recalculated for each
        // remaining controller before a data pass is requested.
        foreach (var aParameterController in parameterSetProvider.AvailablePrimaryParameterControllers)
        {
            if (aParameterController != null && aParameterController.IsAvailable)
            {
                displayItemHelper.UpdateParameterDisplayMaxMin(aParameterController);
            }
        }
        RequestDisplayUpdate();
    }

    /// <summary>
    /// The flag and the view are updated first, whatever the gates decide. Without a view or after
    /// dispose the method stops there. If there is no primary session or no available parameters,
    /// the view is cleared; otherwise the helper is resynced and a data pass follows.
    /// </summary>
    private void ProcessNotifyShouldRetrieveDataChangedWork(bool shouldRetrieveData)
    {
        this.shouldRetrieveData = shouldRetrieveData;
        model.View?.ShouldUpdate(shouldRetrieveData);
        if (!ShouldDisplayUpdate())
            return;
        if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
        {
            model.View?.ClearDisplay();
            return;
        }

        //If we were paused and are now playing, resync data helper to ensure we have the latest data.
        displayItemHelper.PerformSynchronisation();
        RequestDisplayUpdate();
    }

    /// <summary>
    /// Unsubscribing from the previous container first means the handlers are never attached to two
    /// containers. A null container or missing primary session sets isLive to false.
    /// </summary>
    private void ProcessCompositeSessionContainerChangedWork(ICompositeSessionContainerController compositeSessionContainerController)
    {
        UnsubscribeFromCompositeSessionContainerControllerEvents();
        this.compositeSessionContainerController = compositeSessionContainerController;
        isLive = compositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.Live;
        SubscribeToCompositeSessionContainerControllerEvents();
    }

    /// <summary>
    /// Whether any set controller is selected is passed as the selection flag, together with the
    /// helper's current items.
    /// </summary>
    private void ProcessCopyToClipboardWork()
    {
        var sourceDictionary = displayItemHelper.Items;

        var textToCopyToClipboard = snapshotHelper.GetTextToCopyToClipboard(parameterSetProvider.ParameterSetControllers.Any(p => p.IsSelected), sourceDictionary);

        clipboardService.CopyToClipboard(textToCopyToClipboard);
    }

    /// <summary>
    /// Only sets selection on. Nothing is deselected, and there is no filter for this work.
    /// </summary>
    private void ProcessSelectAllWork()
    {
        foreach (var pc in parameterSetProvider.ParameterSetControllers)
        {
            pc.IsSelected = true;
        }
    }

    /// <summary>
    /// The clear is queued as a separate ClearDisplay work item rather than performed here.
    /// </summary>
    private void ProcessSessionServiceCompositeSessionUnloadedWork()
    {
        workQueue.Enqueue(ClearDisplayController.ClearDisplayWorkId);
    }

    private ProcessorFilterResult IsBusyDiscardFilter()
    {
        return BusyWorking() ? ProcessorFilterResult.FilterAndDiscard : ProcessorFilterResult.DoNotFilter;
    }

    /// <summary>
    /// The work passes only when the view can update and full processing cannot execute. Every
    /// other combination is discarded.
    /// </summary>
    private ProcessorFilterResult ShouldProcessSessionServiceCompositeSessionUnloadedWork()
    {
        //If were not in Display Mode, did not process this request (not handled by the select all/none as they are dispatcher thread processors and do not pass through the filter).
        if (!ShouldDisplayUpdate() || ShouldDisplayProcessingExecute(compositeSessionContainerController))
        {
            return ProcessorFilterResult.FilterAndDiscard;
        }

        return ProcessorFilterResult.DoNotFilter;
    }

    /// <summary>
    /// Filter work based on what atlas is showing in its display (before/live/after).
    /// </summary>
    private ProcessorFilterResult FilterWorkBasedOnShouldDisplayProcessingExecute(bool applyFilter)
    {
        // false skips the check entirely. true discards the work unless
        // ShouldDisplayProcessingExecute holds.
        if (!applyFilter)
        {
            return ProcessorFilterResult.DoNotFilter;
        }

        return !ShouldDisplayProcessingExecute(compositeSessionContainerController) ? ProcessorFilterResult.FilterAndDiscard : ProcessorFilterResult.DoNotFilter;
    }

    /// <summary>
    /// Filter work based on whether atlas is showing in its display (before/live/after).
    /// </summary>
    private ProcessorFilterResult FilterWorkBasedOnShouldDisplayUpdate(bool applyFilter)
    {
        if (!applyFilter)
        {
            return ProcessorFilterResult.DoNotFilter;
        }

        return !ShouldDisplayUpdate() ? ProcessorFilterResult.FilterAndDiscard : ProcessorFilterResult.DoNotFilter;
    }

    /// <summary>
    /// isLive becomes false only when the last composite session is removed. Removing one of
    /// several sessions leaves it unchanged.
    /// </summary>
    private void HandleCompositeSessionContainerControllerCompositeSessionRemoved(object sender, CompositeSessionRemovedEventArgs e)
    {
        if (!compositeSessionContainerController.CompositeSessions.Any())
        {
            workQueue.Enqueue(ProcessIsLiveChangedWorkId, false);
        }
    }

    private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
    {
        // A null new primary session counts as not live.
        workQueue.Enqueue(ProcessIsLiveChangedWorkId, e.NewPrimaryCompositeSessionController?.State == SessionState.Live);
    }

    /// <summary>
    /// All three handlers only enqueue. isLive is written by the queued processor, not on the
    /// thread that raised the event.
    /// </summary>
    private void HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs e)
    {
        workQueue.Enqueue(ProcessIsLiveChangedWorkId, e.NewState == SessionState.Live);
    }

    private void ProcessSyncDisplayItemHelperWork()
    {
        displayItemHelper.PerformSynchronisation();
    }

    private void ProcessSyncDisplayItemHelperAndUpdateDisplayWork()
    {
        // Resyncs before queuing the unfiltered data pass, so that pass samples the current item
        // set.
        displayItemHelper.PerformSynchronisation();
        workQueue.Enqueue(UpdateUiWorkId, false);
    }

    /// <summary>
    /// Calls the clear check directly after the sync rather than queuing it. ProcessUpdateViewWork
    /// still runs as this work's trailing action.
    /// </summary>
    private void ProcessSyncDisplayItemHelperAndSendDataToDisplayWork()
    {
        displayItemHelper.PerformSynchronisation();
        ClearDisplayIfNotUpdating();
    }

    /// <summary>
    /// Each parameter-change handler updates one aspect of the helper's item and then queues the
    /// clear check. If processing cannot run, the view is emptied rather than left showing stale
    /// values.
    /// </summary>
    private void ProcessParameterControllerNameChangedWork(IParameterController parameterController)
    {
        displayItemHelper.UpdateParameterDisplayName(parameterController);
        RequestClearDisplayIfNotUpdating();
    }

    private void ProcessParameterControllerColorChangedWork(IParameterController parameterController)
    {
        displayItemHelper.UpdateParameterDisplayColour(parameterController);
        RequestClearDisplayIfNotUpdating();
    }

    private void ProcessParameterControllerDisplayMaxMinChangedWork(IParameterController parameterController)
    {
        displayItemHelper.UpdateParameterDisplayMaxMin(parameterController);
        RequestClearDisplayIfNotUpdating();
    }

    private void ProcessParameterControllerUnitsChangedWork(IParameterController parameterController)
    {
        displayItemHelper.UpdateParameterDisplayUnits(parameterController);
        RequestClearDisplayIfNotUpdating();
    }

    /// <summary>
    /// A format change refreshes the max/min text and reformats the value at the controller's own
    /// Point, not at the session point plus one. It queues no clear check.
    /// </summary>
    private void ProcessParameterControllerFormatStringChangedWork(IParameterController parameterController)
    {
        displayItemHelper.UpdateParameterDisplayMaxMin(parameterController);
        UpdateSingleParameterSampleValue(parameterController, parameterController.Point);
    }

    private void ProcessParameterControllerIsAvailableChangedWork(IParameterController parameterController)
    {
        // Resync comes first because availability changes which items the helper holds; the
        // max/min update then applies to the current set.
        displayItemHelper.PerformSynchronisation();
        displayItemHelper.UpdateParameterDisplayMaxMin(parameterController);
        RequestClearDisplayIfNotUpdating();
    }

    private void ProcessParameterControllerIsSelectedChangedWork(IParameterController parameterController)
    {
        displayItemHelper.UpdateParameterSelectedState(parameterController);
        RequestClearDisplayIfNotUpdating();
    }

    /// <summary>
    /// Unlike the toolbar copy, the context menu states directly whether only selected items are
    /// copied.
    /// </summary>
    private void ProcessContextMenuCopyToClipboardWork(bool copySelectedItemsOnly)
    {
        var dictionary = displayItemHelper.Items;
        clipboardService.CopyToClipboard(snapshotHelper.GetTextToCopyToClipboard(copySelectedItemsOnly, dictionary));
    }

    private void ProcessSnapshotToDataFileFromContextMenuWork(string displayTitle)
    {
        var dictionary = displayItemHelper.Items;
        snapshotHelper.GenerateSnapshotToDataFile(displayTitle, dictionary);
    }

    /// <summary>
    /// Each selected set controller is passed to the provider for removal. The filter registered
    /// for this work already ensures the provider has at least one.
    /// </summary>
    private void ProcessRemoveSelectedParametersWork()
    {
        foreach (var selectedPc in GetSelectedParametersSetControllers())
        {
            parameterSetProvider.RemoveParameterSetController(selectedPc);
        }
    }

    private ProcessorFilterResult ParameterSetProviderHasParameterSetControllers()
    {
        return parameterSetProvider.ParameterSetControllers.Any() ? ProcessorFilterResult.DoNotFilter : ProcessorFilterResult.FilterAndDiscard;
    }

    /// <summary>
    /// Only the first selected entry is used. Every entry is deselected, then the nearest available
    /// entry above or below is selected. Example: [A selected, B unavailable, C], moving down skips
    /// B and selects C. Moving up from A finds nothing, so A is selected again.
    /// </summary>
    private void ProcessSelectNextParameterWork(bool directionUp)
    {
        // Works on a list copy so it can use FindIndex and indexing.
        var iList = parameterSetProvider.ParameterSetControllers.ToList();

        var currentSelectedIndex = iList.FindIndex(p => p.IsSelected);

        if (currentSelectedIndex == -1)
        {
            return;
        }

        // Set the current selection off
        foreach (var ic in iList)
        {
            ic.IsSelected = false;
        }

        var tryFindingNextAvailableParameter = false;

        // Go up
        if (directionUp)
        {
            // Index 0 has nothing above it, so the search is skipped and the fallback restores the
            // current entry.
            if (currentSelectedIndex >= 1)
            {
                for (var i = currentSelectedIndex - 1; i >= 0; i--)
                {
                    if (iList[i].IsAvailable)
                    {
                        tryFindingNextAvailableParameter = true;
                        iList[i].IsSelected = true;
                        break;
                    }
                }
            }
        }
        // Go down
        else
        {
            //if we not the last item
            if (currentSelectedIndex < iList.Count - 1)
            {
                for (var i = currentSelectedIndex + 1; i < iList.Count; i++)
                {
                    if (iList[i].IsAvailable)
                    {
                        tryFindingNextAvailableParameter = true;
                        iList[i].IsSelected = true;
                        break;
                    }
                }
            }
        }

        //if we don't find a new parameter to select, set the current one back to the selected state.
        if (!tryFindingNextAvailableParameter)
        {
            iList[currentSelectedIndex].IsSelected = true;
        }
    }

    /// <summary>
    /// Runs after the properties resend. It is skipped when processing cannot execute, so the
    /// helper refresh and data pass happen only with a session and parameters.
    /// </summary>
    private void RefreshViewPostProcessingWork()
    {
        if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;
        displayItemHelper.RefreshView();
        RequestDisplayUpdate();
    }

    /// <summary>
    /// The view goes to the model, which ShouldDisplayUpdate checks, and to the add and clear
    /// sub-controllers, which use it themselves. The remove sub-controller is not given it.
    /// </summary>
    private void ProcessSetViewWork(INumericDisplayView view)
    {
        model.View = view;
        addParameterController.SetView(view);
        clearDisplayController.SetView(view);
    }

    private IEnumerable<IParameterSetController> GetSelectedParametersSetControllers()
    {
        return parameterSetProvider.ParameterSetControllers.Where(x => x.IsSelected);
    }

    /// <summary>
    /// Exceptions during the sample pass are logged and not rethrown to the queue.
    /// </summary>
    private void ProcessNumericDisplayDataRefreshWork()
    {
        try
        {
            UpdateParameterSampleValues();
        }
        catch (Exception e)
        {
            logger.Error("Failed to update parameter sample values for Numeric display", e);
        }
    }

    /// <summary>
    /// Converts the chosen rate into the throttler interval. This needs CreateProcessors to have
    /// run first, because it created the throttler.
    /// </summary>
    private void ProcessSetUpdateFrequencyHertzWork(AutoDataRefreshRatesHz value)
    {
        model.AutoDataRefreshRateHz = value;
        workThrottler.UpdateInterval = value.ConvertToTimeSpan();
    }

    /// <summary>
    /// Clears only when the display can update but processing cannot execute, for example when
    /// shouldRetrieveData is set but no primary session exists.
    /// </summary>
    private void ClearDisplayIfNotUpdating()
    {
        //This means the view has not loaded that is all.. So no big deal
        if (model.View == null)
        {
            return;
        }

        if (!ShouldDisplayProcessingExecute(compositeSessionContainerController) && ShouldDisplayUpdate())
        {
            model.View?.ClearDisplay();
        }
    }

    private void ProcessUpdateViewWork()
    {
        displayItemHelper.UpdateView();
    }

    private void UpdateParameterSampleValues()
    {
        if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            return;

        // AutoDisplay mode can have it be a timeframe in the future if we
        // have played past the current "progress" in BatchSync. This
        // results in the Numeric Display not updating during that time.
        //
        // Think of it like this:
        //
        //   -2 -1 0 +1 +2 | +3 +4 +5
        // The numbers indicate seconds. 0 means "now" and the values before the 
        // pipe character indicate what data has been retrieved through
        // batchsync.
        //
        // But we're auto displaying and displaying the point.
        // Since we can't display data we don't have, we're going to add
        // 1 to the sample value to show the value at the next sample
        // point that the system will make available.
        var currentPoint = compositeSessionContainerController.PrimaryCompositeSession?.Point;

        if (currentPoint == null)
        {
            return;
        }

        // For example, a session point of 1000 is sampled at 1001 with a backward search.
        currentPoint += PreviousSampleForwardTimeOffset;

        // Update the Display with the newly selected items from the ParameterSetProvider.
        foreach (var parameterController in parameterSetProvider.AvailablePrimaryParameterControllers)
        {
            // Every available primary controller is sampled at the same adjusted point.
            UpdateSingleParameterSampleValue(parameterController, currentPoint.Value);
        }
    }

    /// <summary>
    /// Unavailable controllers are skipped, as are reads with no backward sample. Otherwise the
    /// value is formatted, the hex prefix may be stripped and a plus sign added, critical and
    /// warning flags are computed, and the item is updated. If a shown limit pair contains NaN, the
    /// method returns before the update, so the item keeps its earlier value.
    /// </summary>
    private void UpdateSingleParameterSampleValue(IParameterController paramController, long currentPoint)
    {
        if (!paramController.IsAvailable)
            return;

        if (paramController.TryGetSampleDataValue(SampleDirection.Backward, currentPoint, isLive, out var value))
        {
            var formattedValue = paramController.FormatValue(value);

            if (!model.ParametersValueFormattingShowLeadingHexZeroX)
            {
                // Replace "0x" OR "0X" with string.empty
                formattedValue = regexRemoveLeadingOx.Replace(formattedValue, string.Empty);
            }

            if (model.ParametersTextShowSigns)
            {
                //if it is a number, is non negative and is not a text conversion, for example for Heart swipe in 4 intead of +4 (or any other test conversion)
                if (value >= 0 && paramController.Conversion is not ITextConversion)
                {
                    // Zero counts as non-negative, so 0 is shown as "+0", and "12.5" becomes
                    // "+12.5".
                    formattedValue = $"+{formattedValue}";
                }

            }

            var showAssociatedWarningIndicator = false;
            var showAssociatedCriticalIndicator = false;
            var criticalMax = paramController.CriticalMaximum;
            var criticalMin = paramController.CriticalMinimum;
            var warningMax = paramController.WarningMaximum;
            var warningMin = paramController.WarningMinimum;
            if (paramController.ShowCriticalLimits)
            {
                if (double.IsNaN(criticalMax) || double.IsNaN(criticalMin))
                {
                    return;
                }

                // The limits are exclusive. With critical limits 0 and 100, a value of 120 or -1
                // sets the flag, but exactly 100 does not.
                if (value > criticalMax || value < criticalMin)
                {
                    showAssociatedCriticalIndicator = true;
                }
            }

            if (paramController.ShowWarningLimits)
            {
                if (double.IsNaN(warningMax) || double.IsNaN(warningMin))
                {
                    return;
                }

                // Warning and critical are checked separately. With warning limits 10 and 90 and
                // critical limits 0 and 100, a value of 120 sets both flags.
                if (value > warningMax || value < warningMin)
                {
                    showAssociatedWarningIndicator = true;
                }
            }

            displayItemHelper.UpdateParameterSampleResultValues(paramController.InstanceIdentifier, value, formattedValue, SampleStatusIndicator, showAssociatedCriticalIndicator, showAssociatedWarningIndicator);
        }
    }

    /// <summary>
    /// Both a null provider or list and an empty list count as having nothing available to display.
    /// </summary>
    private bool AreParametersSetControllersAvailable()
    {
        if (parameterSetProvider?.AvailablePrimaryParameterControllers == null || parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            return false;
        return true;
    }

    /// <summary>
    /// A null container counts as having no primary session, which happens before the first
    /// container-changed work.
    /// </summary>
    private static bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
    {
        if (compositeSessionContainerController == null)
            return false;
        return compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
    }

    /// <summary>
    /// The wider gate: all of ShouldDisplayUpdate, plus a primary composite session and at least
    /// one available primary parameter controller.
    /// </summary>
    private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
    {
        return ShouldDisplayUpdate() && IsPrimaryCompositeSessionAvailable(compositeSessionContainerController) && AreParametersSetControllersAvailable();
    }

    /// <summary>
    /// The narrower gate, which only needs a view, an undisposed controller and the
    /// shouldRetrieveData flag to be set.
    /// </summary>
    private bool ShouldDisplayUpdate()
    {
        return model.View != null && !IsDisposed && shouldRetrieveData;
    }

    /// <summary>
    /// Copies every display setting from the model into one DisplayProperties object each time. The
    /// background colour is converted to a string with ToString, and nothing is sent if the view is
    /// null.
    /// </summary>
    private void SendDisplayPropertiesToDisplay()
    {
        var properties = new DisplayProperties
        {
            NameAlignment = model.ParametersTextNameAlignment,
            ValueAlignment = model.ParametersTextValueAlignment,
            BackgroundColour = model.BackgroundColor.ToString(),
            BackgroundColourApplyCriticalWarning = model.DisplayBackgroundColourApplyWarningAndCritical,
            BackgroundColourUseParameterColour = model.ParameterBackgroundColourUseParameterForegroundColour,
            UseSingleTextColour = model.ParametersTextUseSingleColour,
            UseWarningTextColour = model.ParametersTextApplyWarningColourToText,
            UseCriticalTextColour = model.ParametersTextApplyCriticalColourToText,
            ParametersTextSingleColour = model.ParametersTextSingleColour,
            ColourCritical = model.ParametersColourCritical,
            ColourWarning = model.ParametersColourWarning,
            SelectedItemsBackgroundColour = model.SelectedItemsBackgroundColour,
            SelectedItemsForegroundColour = model.SelectedItemsForegroundColour,
            SelectedItemsUseParameterForegroundColour = model.SelectedItemsUseParameterForegroundColour,
            ShowName = model.ParametersTextShowName,
            ShowDescription = model.ParametersTextShowDescription,
            ShowStatusIndicator = model.ParametersTextShowStatusIndicator,
            ShowValue = model.ParametersTextShowValue,
            ShowUnits = model.ParametersTextShowUnits,
            ShowCriticalIndicator = model.ParametersTextShowCriticalIndicator,
            ShowWarningIndicator = model.ParametersTextShowWarningIndicator,
            ShowUpIndicator = model.ParametersTextShowUpIndicator,
            ShowDownIndicator = model.ParametersTextShowDownIndicator,
            TextFontFamily = model.ParametersTextFontFamily,
            UseFixedSizeFont = model.ParametersTextFontUseFixedSize,
            FixedFontSize = model.ParametersTextFontUserSelectedFixedSize,
            DisplayShowGrid = model.DisplayShowGrid,
            DisplayGridColour = model.DisplayGridColour,
            PaddingColumns = model.PaddingColumns,
            PaddingDisplayBorder = model.PaddingDisplayBorder,
            PaddingDisplayItem = model.PaddingDisplayItem
        };

        model.View?.SendDisplayPropertiesToDisplay(properties);
    }
    /// <summary>
    /// Called after the field is replaced, so the handlers attach to the new container only.
    /// </summary>
    private void SubscribeToCompositeSessionContainerControllerEvents()
    {
        if (compositeSessionContainerController != null)
        {
            compositeSessionContainerController.PrimaryCompositeSessionStateChanged += HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
            compositeSessionContainerController.PrimaryCompositeSessionChanged += HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
            compositeSessionContainerController.CompositeSessionRemoved += HandleCompositeSessionContainerControllerCompositeSessionRemoved;
        }
    }

    private void UnsubscribeFromCompositeSessionContainerControllerEvents()
    {
        if (compositeSessionContainerController != null)
        {
            compositeSessionContainerController.PrimaryCompositeSessionStateChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionStateChanged;
            compositeSessionContainerController.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerControllerPrimaryCompositeSessionChanged;
            compositeSessionContainerController.CompositeSessionRemoved -= HandleCompositeSessionContainerControllerCompositeSessionRemoved;
        }
    }
}
