/*
 * Backs a numeric parameter display. It holds the display's settings, listens to the session
 * service, the parameter set provider and each parameter controller, and turns setting changes,
 * key presses, menu commands and data events into work items on the base class's WorkQueue. The
 * controller created in the constructor registers the processors for those work items and does the
 * display work, so this class mostly stores values and enqueues identifiers with their arguments.
 * OnInitialised hands the controller a snapshot of every setting together with the queue. A flag
 * that stays set while the composite session container is being replaced stops parameter removals
 * in that window from reaching the controller.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Work;
using ZenteRix.Automation.Api;
using ISessionService = ZenteRix.Api.Data.Sessions.ISessionService;
using ZenteRix.Plugins.NumericDisplay.Controllers;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Input;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using ZenteRix.Plugins.NumericDisplay.Models;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;
using ZenteRix.Plugins.NumericDisplay.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZenteRix.Plugins.NumericDisplay.ViewModel
{
    /// <summary>
    /// The view model serves as the display's model, as the automation service provider for the
    /// numeric display service and as the numeric properties interface; the constructor passes this
    /// same instance to the controller factory.
    /// </summary>
    internal sealed class NumericDisplayViewModel : WorkQueueUpdateableViewModelBase, INumericDisplayViewModel, IAutomationServiceProvider<INumericDisplayService>, INumericProperties
    {
        /// <summary>
        /// One shared converter turns the padding strings stored in the model into Thickness values
        /// and back again.
        /// </summary>
        private static readonly ThicknessConverter ThicknessConverter = new ThicknessConverter();
        /// <summary>
        /// PaddingDisplayBorder falls back to this value when its stored string does not convert to
        /// a Thickness.
        /// </summary>
        private static readonly Thickness DefaultPaddingThickness = new Thickness(1,0,1,0);
        /// <summary>
        /// PaddingDisplayItem falls back to this value under the same condition.
        /// </summary>
        private static readonly Thickness DefaultItemThickness = new Thickness(0,0,0,0);

        /// <summary>
        /// Maximum number of parameters that can be displayed
        /// </summary>
        private const int MaximumNumberOfParameters = 150;

        /// <summary>
        /// DisplayBackgroundColor returns this sentinel when nothing is stored for it. Any other
        /// value makes the BackgroundColor getter move that value into BackgroundColor.
        /// </summary>
        private const string None = "none";

        /// <summary>
        /// Created in the constructor from the base class's Logger and SignalBus, and exposed to
        /// the rest of the assembly.
        /// </summary>
        internal readonly DataExportHelper DataExportHelper;

        private readonly IContextMenuManager contextMenuManager;

        /// <summary>
        /// Built around this view model and also handed to the controller factory, so both work on
        /// the same display item list; GetDisplayParameters reads straight from it.
        /// </summary>
        private readonly ParameterDisplayItemHelper displayItemHelper;

        /// <summary>
        /// Created from this display's InstanceIdentifier. It holds the hot-key registrations made
        /// in the constructor and is disposed with the view model.
        /// </summary>
        private readonly IKeyHandlingService keyHandlingService;

        /// <summary>
        /// Opens the parameter properties view when ShowSelectedParameterProperties is called.
        /// </summary>
        private readonly IParameterPropertiesController parameterPropertiesController;

        /// <summary>
        /// The source of the CompositeSessionUnloaded event, which is attached and detached
        /// together with the provider events.
        /// </summary>
        private readonly ISessionService sessionService;

        /// <summary>
        /// Does the display work. It registers the queue's processors and receives the initial
        /// settings; parameter additions and removals go to it directly rather than through the
        /// queue.
        /// </summary>
        private readonly INumericDisplayController controller;

        /// <summary>
        /// Stays null until the automation interface first asks for it, and is reused after that.
        /// </summary>
        private NumericDisplayAutomationService numericDisplayAutomationService;

        /// <summary>
        /// Backing field for View; it is set only through the property, so the update and queue
        /// steps always run.
        /// </summary>
        private INumericDisplayView view;

        // This prevents the race condition of setting the composite session container, then ending work while events are processed
        private bool isChangingCompositeSessionContainer;

        /// <summary>
        /// Order matters here. keyHandlingService must exist before RegisterApplicationHotKeys uses
        /// it, and displayItemHelper must exist before the controller factory receives it. The
        /// controller is therefore created last, with the clipboard service, the helper, the
        /// logger, the provider, the signal bus, the throttler factory, this instance and the
        /// snapshot helper.
        /// </summary>
        public NumericDisplayViewModel(IComponentResolver componentResolver)
            : base(componentResolver)
        {
            sessionService = componentResolver.Resolve<ISessionService>();
            parameterPropertiesController = componentResolver.Resolve<IParameterPropertiesController>();

            // Caps the display at 150 parameters through the base class.
            SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            var keyHandlingServiceFactory = componentResolver.Resolve<IKeyHandlingServiceFactory>();
            // The service is created for this display's InstanceIdentifier. The hot-key handlers
            // also compare KeyInputInfo.ViewModelId against that identifier, so they act only on
            // input aimed at this display.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            contextMenuManager = componentResolver.Resolve<IContextMenuManager>();
            // This starts empty and is filled only by InitialiseContextMenu.
            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();

            // Needs keyHandlingService, so it must stay below the line that creates it.
            RegisterApplicationHotKeys();

            DataExportHelper = new DataExportHelper(Logger, SignalBus);

            // The helper is given this view model and must be built before the controller, because
            // the same instance goes to the factory below.
            displayItemHelper = new ParameterDisplayItemHelper(this);

            // The three command properties have private setters and are assigned only here, so
            // they are set before GetContextMenuItemsForDisplay can read them.
            InitialiseCommands();

            var numericDisplayFactory = componentResolver.Resolve<INumericDisplayControllerFactory>();
            // The factory receives this instance and the shared display item helper, which ties
            // the controller to this view model's settings and item list.
            controller = numericDisplayFactory.Create(componentResolver.Resolve<IClipboardService>(), displayItemHelper,
                Logger, ParameterSetProvider, componentResolver.Resolve<ISignalBus>(),
                componentResolver.Resolve<IWorkThrottlerFactory>(), this, componentResolver.Resolve<ISnapshotHelper>());
        }

        /// <summary>
        /// Entries are replaced as a whole by InitialiseContextMenu.
        /// </summary>
        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }

        public ICommand ExecuteContextMenuCopySelectedToClipboardCommand { get; private set; }

        public ICommand ExecuteContextMenuCopyToClipboardCommand { get; private set; }

        public ICommand ExecuteContextMenuSnapshotToDataFileCommand { get; private set; }

        /// <summary>
        /// The view is handed to the controller through the queue rather than being set on it
        /// directly.
        /// </summary>
        public INumericDisplayView View
        {
            get => view;

            set
            {
                // Only a real change reaches the steps below. The new view is told to update and
                // is queued for the controller. A null view skips ShouldUpdate but is still queued
                // as the new value.
                if (SetProperty(ref view, value))
                {
                    view?.ShouldUpdate(true);
                    WorkQueue.Enqueue(NumericDisplayController.SetViewWorkId, value);
                }
            }
        }

        /// <summary>
        /// Every setting below follows the same pattern. The value is read from the model with a
        /// default, and a new value is stored first and queued for the controller only when
        /// SetPropertyValue reports a change, so assigning the current value queues nothing.
        /// </summary>
        public ParameterTextAlignmentOptions ParametersTextNameAlignment
        {
            get => GetPropertyValue(ParameterTextAlignmentOptions.Left);

            set
            {
                if (SetPropertyValue(ParametersTextNameAlignment, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextNameAlignmentWorkId, value);
                }
            }
        }

        /// <summary>
        /// Values default to right alignment, while names default to left.
        /// </summary>
        public ParameterTextAlignmentOptions ParametersTextValueAlignment
        {
            get => GetPropertyValue(ParameterTextAlignmentOptions.Right);

            set
            {
                if (SetPropertyValue(ParametersTextValueAlignment, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextValueAlignmentWorkId, value);
                }
            }
        }

        /// <summary>
        /// This setting and ParameterBackgroundColourUseParameterForegroundColour keep one rule
        /// between them: a background drawn in parameter colours needs single-colour text. This
        /// setter refuses to turn single colour off while that option is on.
        /// </summary>
        public bool ParametersTextUseSingleColour
        {
            get => GetPropertyValue(true);

            set
            {
                // An unchanged value returns before the rule check, so assigning the current value
                // never shows an error.
                if (ParametersTextUseSingleColour == value) return;

                // Example: with the background using parameter colours, assigning false leaves
                // this setting true, queues a status bar error message and returns without storing
                // or notifying.
                if (!value && ParameterBackgroundColourUseParameterForegroundColour)
                {
                    // Disallow change and alert user
                    WorkQueue.Enqueue(NumericDisplayController.SendStatusBarErrorMessageWorkId,
                        Resources.StatusBarMessageCannotUseParamColour);
                    return;
                }
                if (SetPropertyValue(ParametersTextUseSingleColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextUseSingleColourWorkId, value);
                }
            }
        }

        /// <summary>
        /// This setting and ParametersTextApplyCriticalColourToText may not be on while
        /// DisplayBackgroundColourApplyWarningAndCritical is on. Each of the three setters refuses
        /// the change that would make both sides true, so warning and critical colours are applied
        /// either to the text or to the background.
        /// </summary>
        public bool ParametersTextApplyWarningColourToText
        {
            get => GetPropertyValue(true);

            set
            {
                if (ParametersTextApplyWarningColourToText == value) return;

                // Only turning the option on is checked; turning it off is never refused.
                if (value && DisplayBackgroundColourApplyWarningAndCritical)
                {
                    // Disallow change and alert user
                    WorkQueue.Enqueue(NumericDisplayController.SendStatusBarErrorMessageWorkId,
                        Resources.StatusBarMessageCannotUseWarningCriticalForForegroundAndBackground);
                    return;
                }
                if (SetPropertyValue(ParametersTextApplyWarningColourToText, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextApplyWarningColourToTextWorkId, value);
                }
            }
        }

        public bool ParametersTextApplyCriticalColourToText
        {
            get => GetPropertyValue(true);

            set
            {
                if (ParametersTextApplyCriticalColourToText == value) return;

                // The check and the error message are the same as for the warning option above.
                if (value && DisplayBackgroundColourApplyWarningAndCritical)
                {
                    // Disallow change and alert user
                    WorkQueue.Enqueue(NumericDisplayController.SendStatusBarErrorMessageWorkId,
                        Resources.StatusBarMessageCannotUseWarningCriticalForForegroundAndBackground);
                    return;
                }
                if (SetPropertyValue(ParametersTextApplyCriticalColourToText, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextApplyCriticalColourToTextWorkId, value);
                }
            }
        }

        /// <summary>
        /// The defaults are false here and true for both text options, so the defaults do not break
        /// the rule.
        /// </summary>
        public bool DisplayBackgroundColourApplyWarningAndCritical
        {
            get => GetPropertyValue(false);

            set
            {
                if (DisplayBackgroundColourApplyWarningAndCritical == value) return;

                // Turning this on is refused while either text option is on. Example: starting
                // from the defaults, both text options must be cleared before this setting can
                // become true.
                if (value &&
                    (ParametersTextApplyCriticalColourToText || ParametersTextApplyWarningColourToText))
                {
                    // Disallow change and alert user
                    WorkQueue.Enqueue(NumericDisplayController.SendStatusBarErrorMessageWorkId,
                        Resources.StatusBarMessageCannotUseWarningCriticalForForegroundAndBackground);
                    return;
                }
                if (SetPropertyValue(DisplayBackgroundColourApplyWarningAndCritical, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetDisplayBackgroundColourApplyWarningAndCriticalWorkId, value);
                }
            }
        }

        /// <summary>
        /// This is the other half of the rule kept in ParametersTextUseSingleColour.
        /// Parameter-coloured backgrounds may only be turned on while text uses a single colour.
        /// </summary>
        public bool ParameterBackgroundColourUseParameterForegroundColour
        {
            get => GetPropertyValue(false);

            set
            {
                if (ParameterBackgroundColourUseParameterForegroundColour == value) return;

                // Turning this off is always allowed, because that cannot break the rule.
                if (value && !ParametersTextUseSingleColour)
                {
                    // Disallow change and alert user
                    WorkQueue.Enqueue(NumericDisplayController.SendStatusBarErrorMessageWorkId,
                        Resources.StatusBarMessageCannotUseParamColour);
                    return;
                }
                if (SetPropertyValue(ParameterBackgroundColourUseParameterForegroundColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParameterBackgroundColourUseParameterForegroundColourWorkId, value);
                }
            }
        }

        /// <summary>
        /// The colour settings are stored as ARGB hex strings, passed to the controller as they
        /// are.
        /// </summary>
        public string ParametersTextSingleColour
        {
            get => GetPropertyValue("#FFF8F8F8");
            set
            {
                if (SetPropertyValue(ParametersTextSingleColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextSingleColourWorkId, value);
                }
            }
        }

        public string ParametersColourCritical
        {
            get => GetPropertyValue("#FFFC000B");
            set
            {
                if (SetPropertyValue(ParametersColourCritical, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersColourCriticalWorkId, value);
                }
            }
        }

        public string ParametersColourWarning
        {
            get => GetPropertyValue("#FF1494FC");
            set
            {
                if (SetPropertyValue(ParametersColourWarning, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersColourWarningWorkId, value);
                }
            }
        }

        public string SelectedItemsBackgroundColour
        {
            get => GetPropertyValue("#FFFFFFFF");
            set
            {
                if (SetPropertyValue(SelectedItemsBackgroundColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetSelectedItemsBackgroundColourWorkId, value);
                }
            }
        }

        /// <summary>
        /// Returns the None sentinel when the model holds nothing for it. Only the BackgroundColor
        /// getter reads it.
        /// </summary>
        private string DisplayBackgroundColor => GetPropertyValue(None);

        public override AtlasColor BackgroundColor
        {
            get
            {
                string displayBackgroundColor = DisplayBackgroundColor;
                // A stored DisplayBackgroundColor value takes priority. The three
                // DisplayBackground keys are removed, the value is parsed into an AtlasColor,
                // assigned through the setter below (which stores it and queues
                // SetBackgroundColor), and returned.
                if (displayBackgroundColor != None)
                {
                    Model.RemoveValue("DisplayBackgroundColor");
                    Model.RemoveValue("DisplayBackgroundPrimaryColor");
                    Model.RemoveValue("DisplayBackgroundSecondaryColor");
                    var backgroundColor = new AtlasColor(displayBackgroundColor);
                    BackgroundColor = backgroundColor;
                    return backgroundColor;
                }

                // When no such value is stored, the getter returns the stored BackgroundColor, or
                // black when that is missing too.
                return GetPropertyValue(AtlasColors.Black);
            }
            set
            {
                if (!SetPropertyValue(BackgroundColor, value)) return;
                
                // This queues the AtlasColor itself, not a string as the other colour settings do.
                WorkQueue.Enqueue(NumericDisplayController.SetBackgroundColorWorkId, value);
            }
        }

        public string SelectedItemsForegroundColour
        {
            get => GetPropertyValue("#FF000000");
            set
            {
                if (SetPropertyValue(SelectedItemsForegroundColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetSelectedItemsForegroundColourWorkId, value);
                }
            }
        }

        public bool SelectedItemsUseParameterForegroundColour
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(SelectedItemsUseParameterForegroundColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetSelectedItemsUseParameterForegroundColourWorkId, value);
                }
            }
        }

        public bool ParametersTextShowName
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(ParametersTextShowName, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowNameWorkId, value);
                }
            }
        }

        public bool ParametersTextShowDescription
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(ParametersTextShowDescription, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowDescriptionWorkId, value);
                }
            }
        }

        public bool ParametersTextShowStatusIndicator
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(ParametersTextShowStatusIndicator, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowStatusIndicatorWorkId, value);
                }
            }
        }

        public bool ParametersTextShowValue
        {
            get => GetPropertyValue(true);
            set
            {

                if (SetPropertyValue(ParametersTextShowValue, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowValueWorkId, value);
                }
            }
        }

        public bool ParametersTextShowUnits
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(ParametersTextShowUnits, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowUnitsWorkId, value);
                }
            }
        }

        public bool ParametersTextShowSigns
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(ParametersTextShowSigns, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowSignsWorkId, value);
                }
            }
        }

        public bool ParametersTextShowCriticalIndicator
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(ParametersTextShowCriticalIndicator, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowCriticalIndicatorWorkId, value);
                }
            }
        }

        public bool ParametersTextShowWarningIndicator
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(ParametersTextShowWarningIndicator, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowWarningIndicatorWorkId, value);
                }
            }
        }

        public bool ParametersTextShowUpIndicator
        {
            get => GetPropertyValue(false);

            set
            {
                if (SetPropertyValue(ParametersTextShowUpIndicator, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowUpIndicatorWorkId, value);
                }
            }
        }

        public bool ParametersTextShowDownIndicator
        {
            get => GetPropertyValue(false);

            set
            {
                if (SetPropertyValue(ParametersTextShowDownIndicator, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextShowDownIndicatorWorkId, value);
                }
            }
        }

        /// <summary>
        /// Refresh rate for automatic data updates, ten hertz by default. The controller receives
        /// it through the update-frequency work item.
        /// </summary>
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => GetPropertyValue(AutoDataRefreshRatesHz.TenHertz);
            set
            {
                if (SetPropertyValue(AutoDataRefreshRateHz, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.UpdateFrequencyHertzWorkId, value);
                }
            }
        }

        /// <summary>
        /// The controller receives this hex-prefix flag through its own work item, like any other
        /// formatting setting.
        /// </summary>
        public bool ParametersValueFormattingShowLeadingHexZeroX
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(ParametersValueFormattingShowLeadingHexZeroX, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersValueFormattingShowLeadingHexZeroXWorkId, value);
                }
            }
        }

        public string ParametersTextFontFamily
        {
            // Font family default; the name is passed on as a plain string.
            get => GetPropertyValue("Segoe UI");

            set
            {
                if (SetPropertyValue(ParametersTextFontFamily, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextFontFamilyWorkId, value);
                }
            }
        }

        public bool ParametersTextFontUseFixedSize
        {
            get => GetPropertyValue(false);

            set
            {
                if (SetPropertyValue(ParametersTextFontUseFixedSize, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextFontUseFixedSizeWorkId,
                        value);
                }
            }
        }

        public int ParametersTextFontUserSelectedFixedSize
        {
            // A fixed font size of 12 by default, kept next to the flag that turns fixed sizing
            // on.
            get => GetPropertyValue(12);

            set
            {
                if (SetPropertyValue(ParametersTextFontUserSelectedFixedSize, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetParametersTextFontUserSelectedFixedSizeWorkId,
                        value);
                }
            }
        }

        public bool DisplayShowGrid
        {
            get => GetPropertyValue(true);

            set
            {
                if (SetPropertyValue(DisplayShowGrid, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetDisplayShowGridWorkId, value);
                }
            }
        }

        public string DisplayGridColour
        {
            get => GetPropertyValue("#FF2E2E2E");
            set
            {
                if (SetPropertyValue(DisplayGridColour, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetDisplayGridColourWorkId, value);
                }
            }
        }

        public int PaddingColumns
        {
            get => GetPropertyValue(6);

            set
            {
                if (SetPropertyValue(PaddingColumns, value))
                {
                    WorkQueue.Enqueue(NumericDisplayController.SetPaddingColumnsWorkId, value);
                }
            }
        }

        public Thickness PaddingDisplayBorder
        {
            // The padding is stored as a string and parsed on every read. Example: the default "0,
            // 0, 0, 0" converts to a Thickness of zeros. Only a result that is not a Thickness
            // falls back to DefaultPaddingThickness.
            get => ThicknessConverter.ConvertFrom(GetPropertyValue("0, 0, 0, 0")) is Thickness thickness ?
                thickness :
                DefaultPaddingThickness;
            set
            {
                // Thickness compares all four sides by value, so assigning an equal padding stores
                // and queues nothing.
                if (PaddingDisplayBorder == value) return;
                
                string thicknessString = ThicknessConverter.ConvertToString(value);
                // The string form is written to Display through the converter. SetPropertyValue is
                // not used for this property, so the change notification is raised by hand on the
                // next line.
                Display.SetValue(nameof(PaddingDisplayBorder), thicknessString);
                NotifyModelPropertyChanged(nameof(PaddingDisplayBorder));
                WorkQueue.Enqueue(NumericDisplayController.SetPaddingDisplayBorderWorkId, value);
            }
        }

        public Thickness PaddingDisplayItem
        {
            // Works the same way as PaddingDisplayBorder. Example: the default "1, 0, 1, 0" parses
            // to one unit left and right, and DefaultItemThickness is the fallback.
            get => ThicknessConverter.ConvertFrom(GetPropertyValue("1, 0, 1, 0")) is Thickness thickness ?
                thickness :
                DefaultItemThickness;
            set
            {
                if (PaddingDisplayItem == value) return;
                
                string thicknessString = ThicknessConverter.ConvertToString(value);
                // The Thickness is written as a string, as the getter expects.
                Display.SetValue(nameof(PaddingDisplayItem), thicknessString);
                NotifyModelPropertyChanged(nameof(PaddingDisplayItem));
                WorkQueue.Enqueue(NumericDisplayController.SetPaddingDisplayItemWorkId, value);
            }
        }

        public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;

        public override string ParameterPropertiesViewName => Resources.ParameterPropertiesViewName;

        public override string Key => "NumericDisplay";

        /// <summary>
        /// Creates the automation service the first time it is asked for, then returns that same
        /// instance.
        /// </summary>
        INumericDisplayService IAutomationServiceProvider<INumericDisplayService>.GetImplementation()
        {
            return numericDisplayAutomationService ?? (numericDisplayAutomationService = new NumericDisplayAutomationService(this));
        }

        /// <summary>
        /// Reads from the shared helper at once rather than going through the queue.
        /// </summary>
        public IReadOnlyList<ParameterDisplayItem> GetDisplayParameters()
        {
            return displayItemHelper.GetDisplayParameters();
        }

        /// <summary>
        /// Replaces every menu entry with the list GetContextMenuItemsForDisplay builds now.
        /// </summary>
        public void InitialiseContextMenu()
        {
            ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
        }

        /// <summary>
        /// This method and the ones below only enqueue work. The controller's processors run it
        /// later, in queue order.
        /// </summary>
        public void RefreshView()
        {
            WorkQueue.Enqueue(NumericDisplayController.RefreshViewWorkId);
        }

        public void RemoveSelectedParameters()
        {
            WorkQueue.Enqueue(NumericDisplayController.RemoveSelectedParametersWorkId);
        }

        public void SelectNextParameter(bool directionUp)
        {
            WorkQueue.Enqueue(NumericDisplayController.SelectNextParameterWorkId, directionUp);
        }

        /// <summary>
        /// The parameter identifier and all three flags travel with one work item to the
        /// controller's selection processor.
        /// </summary>
        public void SelectParameter(Guid instanceIdentifier, bool forceShow, bool ctrlKeyPressed, bool shiftKeyPressed)
        {
            WorkQueue.Enqueue(NumericDisplayController.SelectParameterWorkId, instanceIdentifier,
                forceShow, ctrlKeyPressed, shiftKeyPressed);
        }

        public void UpdateParametersFromDropEvent(IEnumerable<ParameterSetModel> parameterSetModels)
        {
            // Dropped parameter sets are added at once through an extension on the session
            // service, the container controller and the provider, not through the work queue.
            parameterSetModels.AddParameters(SessionService, CompositeSessionContainerController, ParameterSetProvider);
        }

        public void ShowSelectedParameterProperties()
        {
            // Both entry points open the same view at the constrained level.
            ShowParameterProperties();
        }

        /// <summary>
        /// Event subscription follows ShouldRetrieveData: events are attached while it is true and
        /// detached while it is false. The controller is then told the new value.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
            }
            else
            {
                UnsubscribeFromEvents();
            }
            // The queue is null-checked only here. With no queue yet, only the subscription
            // changes.
            WorkQueue?.Enqueue(NumericDisplayController.NotifyShouldRetrieveDataChangedWorkId, ShouldRetrieveData);
        }

        /// <summary>
        /// Opens the window in which parameter removals are not passed to the controller, and
        /// queues a clear of the display before the old container goes.
        /// </summary>
        protected override void OnPreviewCompositeSessionContainerChanging()
        {
            base.OnPreviewCompositeSessionContainerChanging();

            isChangingCompositeSessionContainer = true;

            // If auto refresh data is on, then the UI could still be updating while the session composite container is changing
            // This can cause issues where work is processed after a composite session is removed
            WorkQueue.Enqueue(ClearDisplayController.ClearDisplayWorkId);
        }

        /// <summary>
        /// Closes the window opened by OnPreviewCompositeSessionContainerChanging, then queues the
        /// new container controller for the controller.
        /// </summary>
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            isChangingCompositeSessionContainer = false;

            WorkQueue.Enqueue(NumericDisplayController.CompositeSessionContainerChangedWorkId, CompositeSessionContainerController);
        }

        /// <summary>
        /// Every data point change asks for a UI update with true, whereas the limit handlers below
        /// pass false.
        /// </summary>
        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);

            WorkQueue.Enqueue(NumericDisplayController.UpdateUiWorkId, true);
        }

        /// <summary>
        /// Range changes are ignored, and the base implementation is not called.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
        }

        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            base.OnParameterSetControllerUnderlyingDataSourceChanged(parameterSetController);

            // This uses the same UI update as a data point change, with true.
            WorkQueue.Enqueue(NumericDisplayController.UpdateUiWorkId, true);
        }

        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            // The order is snapshot, copy all, copy selected, then a separator. Only copy selected
            // shows shortcut text.
            var list = new List<IContextMenuItemViewModel>
            {
                contextMenuManager.CreateMenuItem(Resources.ContextMenuSnapshotToDataFile, null, false,
                    ExecuteContextMenuSnapshotToDataFileCommand),
                contextMenuManager.CreateMenuItem(Resources.ContextMenuCopyToClipboard, null,
                    false, ExecuteContextMenuCopyToClipboardCommand),
                contextMenuManager.CreateMenuItem(Resources.ContextMenuCopySelectedToClipboard, Resources.ContextMenuCopySelectedToClipboardShortcut,
                    false, ExecuteContextMenuCopySelectedToClipboardCommand),
                contextMenuManager.CreateMenuSeparator()
            };

            // The keyboard shortcut entries come next, then the base class entries, so the
            // display's own items stay on top.
            list.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));
            list.AddRange(base.GetContextMenuItemsForDisplay());

            return list;
        }

        /// <summary>
        /// The work queues are cancelled and view updates stopped before events are detached and
        /// the controller that handles the queued work is disposed. The base class is disposed
        /// last.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            CancelWorkQueues(true);

            // A null View skips this step.
            View?.ShouldUpdate(false);

            UnsubscribeFromEvents();

            keyHandlingService.Dispose();
            // The controller is disposed after the events that call it directly have been detached
            // on the line above.
            controller.Dispose();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Attaches events first, then copies each display setting into one CommonNumericProperties
        /// object and passes it with the queue to controller.Initialise.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            SubscribeToEvents();

            // Reading BackgroundColor here runs its getter. A stored DisplayBackgroundColor value
            // is therefore moved, and SetBackgroundColor is queued during initialisation.
            var numericDisplayControllerFactory = new CommonNumericProperties
            {
                ParametersTextNameAlignment = ParametersTextNameAlignment,
                ParametersTextValueAlignment = ParametersTextValueAlignment,
                ParametersTextUseSingleColour = ParametersTextUseSingleColour,
                ParametersTextApplyWarningColourToText = ParametersTextApplyWarningColourToText,
                ParametersTextApplyCriticalColourToText = ParametersTextApplyCriticalColourToText,
                DisplayBackgroundColourApplyWarningAndCritical = DisplayBackgroundColourApplyWarningAndCritical,
                ParameterBackgroundColourUseParameterForegroundColour = ParameterBackgroundColourUseParameterForegroundColour,
                ParametersTextSingleColour = ParametersTextSingleColour,
                ParametersColourCritical = ParametersColourCritical,
                ParametersColourWarning = ParametersColourWarning,
                SelectedItemsBackgroundColour = SelectedItemsBackgroundColour,
                BackgroundColor = BackgroundColor,
                SelectedItemsForegroundColour = SelectedItemsForegroundColour,
                SelectedItemsUseParameterForegroundColour = SelectedItemsUseParameterForegroundColour,
                ParametersTextShowName = ParametersTextShowName,
                ParametersTextShowDescription = ParametersTextShowDescription,
                ParametersTextShowStatusIndicator = ParametersTextShowStatusIndicator,
                ParametersTextShowValue = ParametersTextShowValue,
                ParametersTextShowUnits = ParametersTextShowUnits,
                ParametersTextShowSigns = ParametersTextShowSigns,
                ParametersTextShowCriticalIndicator = ParametersTextShowCriticalIndicator,
                ParametersTextShowWarningIndicator = ParametersTextShowWarningIndicator,
                ParametersTextShowUpIndicator = ParametersTextShowUpIndicator,
                ParametersTextShowDownIndicator = ParametersTextShowDownIndicator,
                AutoDataRefreshRateHz = AutoDataRefreshRateHz,
                ParametersValueFormattingShowLeadingHexZeroX = ParametersValueFormattingShowLeadingHexZeroX,
                ParametersTextFontFamily = ParametersTextFontFamily,
                ParametersTextFontUseFixedSize = ParametersTextFontUseFixedSize,
                ParametersTextFontUserSelectedFixedSize = ParametersTextFontUserSelectedFixedSize,
                DisplayShowGrid = DisplayShowGrid,
                DisplayGridColour = DisplayGridColour,
                PaddingColumns = PaddingColumns,
                PaddingDisplayBorder = PaddingDisplayBorder,
                PaddingDisplayItem = PaddingDisplayItem
            };

            // The controller receives the same WorkQueue that OnRegisterProcessors passes to
            // CreateProcessors.
            controller.Initialise(numericDisplayControllerFactory, WorkQueue);
        }

        protected override void OnRegisterProcessors()
        {
            // The controller registers the processors for the work ids this class enqueues.
            controller.CreateProcessors(WorkQueue);
        }

        /// <summary>
        /// Copy selected is enabled only when at least one parameter set controller is selected.
        /// Example: three controllers with none selected gives false.
        /// </summary>
        private bool CanExecuteCopySelectedToClipboard()
        {
            return ParameterSetProvider.ParameterSetControllers.Any(p => p.IsSelected);
        }

        /// <summary>
        /// Copy all is enabled as soon as any parameter set controller exists.
        /// </summary>
        private bool CanExecuteCopyToClipboard()
        {
            return ParameterSetProvider.ParameterSetControllers.Any();
        }

        private void HandleCopyToClipboard(object sender, KeyInputInfo keyInputInfo)
        {
            // This handler and HandleSelectAll act only when the key input carries this display's
            // InstanceIdentifier.
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                // The hot-key copy uses its own work id, separate from the context menu copy
                // below.
                WorkQueue.Enqueue(NumericDisplayController.CopyToClipboardWorkId);
            }
        }

        private void ExecuteCopySelectedToClipboardCommand()
        {
            // Both menu copies share one work id. The flag is true to copy only selected
            // parameters and false to copy all of them.
            WorkQueue.Enqueue(NumericDisplayController.ContextMenuCopyToClipboardWorkId, true);
        }

        private void ExecuteCopyToClipboardCommand()
        {
            WorkQueue.Enqueue(NumericDisplayController.ContextMenuCopyToClipboardWorkId, false);
        }

        private void ExecuteSnapshotToDataFileFromContextMenu()
        {
            // Display.Title is read when the command runs and travels with the work item.
            WorkQueue.Enqueue(NumericDisplayController.SnapshotToDataFileFromContextMenuWorkId, Display.Title);
        }

        private void HandleSelectAll(object sender, KeyInputInfo keyInputInfo)
        {
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                WorkQueue.Enqueue(NumericDisplayController.SelectAllWorkId);
            }
        }

        private void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            // Any composite session unload queues the same work; the event arguments are not
            // passed on.
            WorkQueue.Enqueue(NumericDisplayController.SessionServiceCompositeSessionUnloadedWorkId);
        }

        /// <summary>
        /// The four critical and warning limit events all queue the same UI update, with false.
        /// </summary>
        private void HandleParameterControllerConditionalLimitsChanged(object sender, ValueChangedEventArgs<double> e)
        {
            WorkQueue.Enqueue(NumericDisplayController.UpdateUiWorkId, false);
        }

        /// <summary>
        /// Detaches every handler that the added handler attached, so a disposed parameter
        /// controller keeps no references to this view model. Unlike removal, nothing is passed on
        /// to the controller here. The cast throws if sender is not an IParameterController.
        /// </summary>
        private void HandleParameterControllerDisposed(object sender, EventArgs e)
        {
            var parameter = (IParameterController)sender;
            parameter.Disposed -= HandleParameterControllerDisposed;
            parameter.ColorChanged -= HandleParamControllerColorChanged;
            parameter.NameChanged -= HandleParameterControllerNameChanged;
            parameter.DisplayNameChanged -= HandleParameterControllerNameChanged;
            parameter.FormatStringChanged -= HandleParameterControllerFormatStringChanged;
            parameter.DisplayMaximumChanged -= HandleParamControllerDisplayMaxMinChanged;
            parameter.DisplayMinimumChanged -= HandleParamControllerDisplayMaxMinChanged;
            parameter.CriticalMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.CriticalMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.ShowCriticalLimitsChanged -= HandleParameterControllerShowLimitsChanged;
            parameter.ShowWarningLimitsChanged -= HandleParameterControllerShowLimitsChanged;
            parameter.IsSelectedChanged -= HandleParameterControllerIsSelectedChanged;
            parameter.IsAvailableChanged -= HandleParameterControllerIsAvailableChanged;
            parameter.UnitsChanged -= HandleParamControllerUnitsChanged;
            parameter.UnderlyingDataSourceChanged -= HandleParameterControllerUnderlyingDataSourceChanged;
        }

        private void HandleParameterControllerNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // NameChanged and DisplayNameChanged both arrive here and queue the same work with the
            // sender.
            WorkQueue.Enqueue(NumericDisplayController.ParameterControllerNameChangedWorkId, sender as IParameterController);
        }

        private void HandleParamControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            WorkQueue.Enqueue(NumericDisplayController.ParamControllerColorChangedWorkId, sender as IParameterController);
        }

        private void HandleParamControllerDisplayMaxMinChanged(object sender, ValueChangedEventArgs<double> e)
        {
            WorkQueue.Enqueue(NumericDisplayController.ParamControllerDisplayMaxMinChangedWorkId, sender as IParameterController);
        }

        private void HandleParamControllerUnitsChanged(object sender, ValueChangedEventArgs<string> e)
        {
            WorkQueue.Enqueue(NumericDisplayController.ParamControllerUnitsChangedWorkId, sender as IParameterController);
        }

        private void HandleParameterControllerFormatStringChanged(object sender, EventArgs eventArgs)
        {
            // Senders that are not an IParameterController are dropped before anything is queued.
            if (!(sender is IParameterController parameterController)) return;
            WorkQueue.Enqueue(NumericDisplayController.ParameterControllerFormatStringChangedWorkId, parameterController);
        }

        private void HandleParameterControllerIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
        {
            if (!(sender is IParameterController parameterController)) return;
            WorkQueue.Enqueue(NumericDisplayController.ParameterControllerIsAvailableChangedWorkId, parameterController);
        }

        private void HandleParameterControllerIsSelectedChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            WorkQueue.Enqueue(NumericDisplayController.ParameterControllerIsSelectedChangedWorkId, sender as IParameterController);
        }

        /// <summary>
        /// Turning critical or warning limits on or off queues the same update as a change to the
        /// limit values.
        /// </summary>
        private void HandleParameterControllerShowLimitsChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            WorkQueue.Enqueue(NumericDisplayController.UpdateUiWorkId, false);
        }

        private void HandleParameterControllerUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            // When one parameter's data source changes, the display item helper is resynced and
            // the display updated.
            WorkQueue.Enqueue(NumericDisplayController.SyncDisplayItemHelperAndUpdateDisplayWorkId);
        }

        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
        {
            // When display indexes are refreshed, the helper is resynced and data sent to the
            // display.
            WorkQueue.Enqueue(NumericDisplayController.SyncDisplayItemHelperAndSendDataToDisplayWorkId);
        }

        /// <summary>
        /// Detaches this class's provider handlers from a provider that is being disposed, so it
        /// does not keep them alive.
        /// </summary>
        private void HandleParameterSetProviderDisposed(object sender, EventArgs e)
        {
            var parameterSetProvider = (IParameterSetProvider)sender;
            parameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.ParameterSetControllersReordered -= HandleParameterSetControllersReordered;
        }

        /// <summary>
        /// Attaches seventeen per-parameter handlers, then adds the parameter to the controller
        /// directly rather than through the queue. The removal and disposal handlers detach the
        /// same seventeen pairs, so the three lists must stay matched or handlers are left
        /// attached.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            IParameterController parameter = e.Parameter;
            parameter.Disposed += HandleParameterControllerDisposed;
            parameter.ColorChanged += HandleParamControllerColorChanged;
            parameter.NameChanged += HandleParameterControllerNameChanged;
            parameter.DisplayNameChanged += HandleParameterControllerNameChanged;
            parameter.FormatStringChanged += HandleParameterControllerFormatStringChanged;
            parameter.DisplayMaximumChanged += HandleParamControllerDisplayMaxMinChanged;
            parameter.DisplayMinimumChanged += HandleParamControllerDisplayMaxMinChanged;
            parameter.CriticalMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameter.CriticalMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMinimumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMaximumChanged += HandleParameterControllerConditionalLimitsChanged;
            parameter.ShowCriticalLimitsChanged += HandleParameterControllerShowLimitsChanged;
            parameter.ShowWarningLimitsChanged += HandleParameterControllerShowLimitsChanged;
            parameter.IsSelectedChanged += HandleParameterControllerIsSelectedChanged;
            parameter.IsAvailableChanged += HandleParameterControllerIsAvailableChanged;
            parameter.UnitsChanged += HandleParamControllerUnitsChanged;
            parameter.UnderlyingDataSourceChanged += HandleParameterControllerUnderlyingDataSourceChanged;

            controller.AddParameter(parameter);
        }

        /// <summary>
        /// Detaches the same seventeen handlers as the added handler, and does so even during a
        /// container change, before the early return below.
        /// </summary>
        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            IParameterController parameter = e.Parameter;
            parameter.Disposed -= HandleParameterControllerDisposed;
            parameter.ColorChanged -= HandleParamControllerColorChanged;
            parameter.NameChanged -= HandleParameterControllerNameChanged;
            parameter.DisplayNameChanged -= HandleParameterControllerNameChanged;
            parameter.FormatStringChanged -= HandleParameterControllerFormatStringChanged;
            parameter.DisplayMaximumChanged -= HandleParamControllerDisplayMaxMinChanged;
            parameter.DisplayMinimumChanged -= HandleParamControllerDisplayMaxMinChanged;
            parameter.CriticalMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.CriticalMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMinimumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.WarningMaximumChanged -= HandleParameterControllerConditionalLimitsChanged;
            parameter.ShowCriticalLimitsChanged -= HandleParameterControllerShowLimitsChanged;
            parameter.ShowWarningLimitsChanged -= HandleParameterControllerShowLimitsChanged;
            parameter.IsSelectedChanged -= HandleParameterControllerIsSelectedChanged;
            parameter.IsAvailableChanged -= HandleParameterControllerIsAvailableChanged;
            parameter.UnitsChanged -= HandleParamControllerUnitsChanged;
            parameter.UnderlyingDataSourceChanged -= HandleParameterControllerUnderlyingDataSourceChanged;

            //When changing datasets the parameters are removed (due to disposing the old dataset) 
            //and then new parameters are added. Queued work would still be running when the parameters 
            //are changed and can cause a crash. Because the parameters array is cleared later, 
            //the work can safely be ignored when changing datasets.
            if (isChangingCompositeSessionContainer)
            {
                return;
            }

            // Outside a container change the parameter is removed from the controller at once, not
            // through the queue.
            controller.RemoveParameter(parameter);
        }

        private void HandleParameterSetControllersReordered(object sender, ParameterSetControllersEventArgs e)
        {
            // A reorder only resyncs the display item helper; no UI update is queued.
            WorkQueue.Enqueue(NumericDisplayController.SyncDisplayItemHelperWorkId);
        }

        private void InitialiseCommands()
        {
            // The snapshot command has no CanExecute check. The two copy commands use the checks
            // above, which depend on the current parameter set controllers.
            ExecuteContextMenuSnapshotToDataFileCommand =
                new DelegateCommand(ExecuteSnapshotToDataFileFromContextMenu);
            ExecuteContextMenuCopyToClipboardCommand =
                new DelegateCommand(ExecuteCopyToClipboardCommand, CanExecuteCopyToClipboard);
            ExecuteContextMenuCopySelectedToClipboardCommand =
                new DelegateCommand(ExecuteCopySelectedToClipboardCommand, CanExecuteCopySelectedToClipboard);
        }

        /// <summary>
        /// Covers session unloads and the provider's events. Per-parameter handlers are attached
        /// separately as parameters are added. This method must stay matched with
        /// UnsubscribeFromEvents.
        /// </summary>
        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;

            ParameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
            ParameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.ParameterSetControllersReordered += HandleParameterSetControllersReordered;
        }

        private void UnsubscribeFromEvents()
        {
            sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;

            ParameterSetProvider.Disposed -= HandleParameterSetProviderDisposed;
            ParameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.ParameterSetControllersReordered -= HandleParameterSetControllersReordered;
        }

        /// <summary>
        /// Opens display properties at the constrained level, only for input aimed at this display.
        /// </summary>
        private void HandleLaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Constrained);
            }
        }

        /// <summary>
        /// Registers three hot keys on this display's key handling service: display properties,
        /// copy to clipboard and select all.
        /// </summary>
        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties,
                HandleLaunchDisplayProperties);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.CopyToClipboard, HandleCopyToClipboard);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectAll, HandleSelectAll);
        }

        private void ShowParameterProperties()
        {
            // Opens this display's parameter properties view by name at the constrained level.
            parameterPropertiesController.ShowParameterProperties(PropertyLevel.Constrained,
                ParameterPropertiesViewName);
        }
    }
}
