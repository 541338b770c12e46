using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.CountdownTimerDisplay.Interfaces;
using ZenteRix.Plugins.CountdownTimerDisplay.Input;
using ZenteRix.Plugins.CountdownTimerDisplay.Properties;

namespace ZenteRix.Plugins.CountdownTimerDisplay.ViewModel
{
    /// <summary>
    /// View model for a panel that shows either a countdown to a time of day or the clock shifted
    /// by an hour and minute offset, refreshed by a timer every UpdateInterval.
    /// </summary>
    internal sealed class CountdownTimerDisplayViewModel : DisplayViewModelBase, ICountdownTimerDisplayViewModel
    {
        /// <summary>
        /// Shown once the countdown reaches or passes its expiry, in place of a negative or zero
        /// difference.
        /// </summary>
        private const string CountdownDisplayedExpiryValue = "00:00:00";

        public static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(200);
        private readonly ITimer countdownTimer;
        private readonly IKeyHandlingService keyHandlingService;
        private string countdownDescDisplayedValue;
        private string countdownDisplayedValue;
        private bool isContextMenuOpen;

        /// <summary>
        /// Sentinel stored as the default of DisplayBackgroundPrimaryColor; any other value means
        /// an older colour setting is still present and must be migrated.
        /// </summary>
        private const string None = "none";
        private readonly object contextMenuItemsLock = new object();

        private DateTime countdownExpiryTime = DateTime.MinValue;

        public CountdownTimerDisplayViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService,
                                              IParameterPropertiesController parameterPropertiesController,
                                              IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
                                              IDisplayPropertiesController displayPropertiesController,
                                              IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                              IShutdownProcessRegistry shutdownProcessRegistry,
                                              IActiveDisplayManager activeDisplayManager,
                                              IParameterSetProvider parameterSetProvider,
                                              IContextMenuManager contextMenuManager,
                                              IDispatcherSchedulerProvider dispatcherSchedulerProvider,
                                              IWorkbookService workbookService,
                                              IDialogProvider dialogProvider,
                                              ISessionService sessionService,
                                              ITimerFactory timerFactory,
                                              ISignalBus signalBus,
                                              IAtlasMetrics metrics,
                                              ILogger logger,
                                              IWindowLoader windowLoader) :
            base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager,
                 shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider, sessionService, workbookService,
                 displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService, parameterPropertiesController, windowLoader)
        {
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            // The timer starts disabled; it is only enabled by UpdateExpiryTime or a change of
            // TimerMode, so nothing ticks before InitialiseModel runs.
            countdownTimer = timerFactory.Create(UpdateInterval.ToNanoseconds(), false);
            countdownTimer.Elapsed += HandleTimerElapsed;

            RegisterApplicationHotKeys();

            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();
            // The lock passed here must be the same one taken in InitialiseContextMenu, so that
            // WPF reads the collection safely while it is refilled.
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);
            ShowContextMenuCommand = new DelegateCommand(InitialiseContextMenu);
        }

        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }

        public ICommand ShowContextMenuCommand { get; private set; }

        protected override void OnDisposeManagedResources()
        {
            // Disabling before unhooking and disposing stops further ticks from reaching a view
            // model that is being torn down.
            countdownTimer.Enabled = false;

            countdownTimer.Elapsed -= HandleTimerElapsed;
            countdownTimer.Dispose();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Runs on every tick and rewrites both displayed strings, so the texts follow any property
        /// change within one interval.
        /// </summary>
        private void HandleTimerElapsed(object sender, TimerEventArgs e)
        {
            switch (TimerMode)
            {
                case PluginDisplayPropertyOptions.CountdownTimerMode.timerOfDay:
                    DateTime currentTime = DateTime.Now;
                    // Offsets may be negative; DateTime arithmetic wraps across midnight, e.g.
                    // 23:30 plus 1 hour and 45 minutes shows 01:15:00.
                    DateTime displayTimer = currentTime.AddHours(TimerOffsetHour).AddMinutes(TimerOffsetMinute);
                    CountDownDisplayValue = displayTimer.Hour.ToString("D2") + ":" + displayTimer.Minute.ToString("D2") + ":" + displayTimer.Second.ToString("D2");
                    CountDownDescriptionDisplayValue = DescriptionTextValuePreExpiry;

                    break;

                case PluginDisplayPropertyOptions.CountdownTimerMode.countdown:
                // Any unknown mode falls back to the countdown behaviour, matching the TimerMode
                // default.
                default:
                    TimeSpan timeDifference = countdownExpiryTime - DateTime.Now;

                    // Once expired the timer stops itself, so the expiry text stays until a new
                    // expiry time or mode is set.
                    if (timeDifference.TotalSeconds <= 0)
                    {
                        countdownTimer.Enabled = false;
                        CountDownDisplayValue = CountdownDisplayedExpiryValue;
                        CountDownDescriptionDisplayValue = DescriptionTextValueAfterExpiry;
                    }
                    else
                    {
                        // Only the Hours, Minutes and Seconds components are shown; a difference
                        // of a day or more loses its days, e.g. 1 day 2 hours shows 02:00:00.
                        CountDownDisplayValue = (timeDifference.Hours).ToString("D2") + ":" +
                                                (timeDifference.Minutes).ToString("D2") + ":" +
                                                (timeDifference.Seconds).ToString("D2");
                        CountDownDescriptionDisplayValue = DescriptionTextValuePreExpiry;
                    }

                    break;

            }
        }

        private void UpdateExpiryTime()
        {
            // The expiry is always today at the set hour and minute; a time already past today
            // expires on the next tick rather than rolling over to tomorrow.
            countdownExpiryTime = DateTime.Today.AddHours(TimerExpiryHour).AddMinutes(TimerExpiryMinute);
            // Restarting the timer here lets a countdown that had already expired run again after
            // its time is changed.
            countdownTimer.Enabled = true;
        }

        public void InitialiseContextMenu()
        {
            lock (contextMenuItemsLock)
            {
                // The menu is rebuilt each time it is shown, under the same lock used for
                // collection synchronisation.
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
            }
        }

        public bool IsContextMenuOpen
        {
            get { return isContextMenuOpen; }
            set
            {
                if (isContextMenuOpen == value) return;
                isContextMenuOpen = value;
                NotifyPropertyChanged(nameof(IsContextMenuOpen));
            }
        }

        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var displayContextMenuItems = new List<IContextMenuItemViewModel>();
            displayContextMenuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));

            return displayContextMenuItems;
        }

        public override AtlasColor BackgroundColor
        {
            get
            {
                string primaryColor = DisplayBackgroundPrimaryColor;
                // One-time migration: the old primary colour is copied into BackgroundColor and
                // both old keys are removed, so later reads take the normal path.
                if (primaryColor != None)
                {
                    Model.RemoveValue("DisplayBackgroundPrimaryColor");
                    Model.RemoveValue("DisplayBackgroundSecondaryColor");
                    // The assignment stores the value through the setter and also returns it to
                    // the caller.
                    return BackgroundColor = new AtlasColor(primaryColor);
                }
                return GetPropertyValue(AtlasColors.Black);
            }
            set { SetPropertyValue(BackgroundColor, value); }
        }
        private string DisplayBackgroundPrimaryColor
        {
            get { return GetPropertyValue(None); }
        }
        public string TimerTextColor
        {
            get
            {
                return GetPropertyValue("White");
            }
            set
            {
                // Each setter compares with the current value first, so an unchanged value is not
                // stored again.
                if (TimerTextColor == value) return;
                SetPropertyValue(value);
            }
        }
        public string TimerTextFontFamily
        {
            get
            {
                return GetPropertyValue("Segoe UI");
            }
            set
            {
                if (TimerTextFontFamily == value) return;
                SetPropertyValue(value);
            }
        }

        public int TimerTextFontSize
        {
            get
            {
                return GetPropertyValue(50);
            }
            set
            {
                if (TimerTextFontSize == value) return;
                SetPropertyValue(value);
            }
        }

        public string DescriptionTextColor
        {
            get
            {
                return GetPropertyValue("#7A7A7A");
            }
            set
            {
                if (DescriptionTextColor == value) return;
                SetPropertyValue(value);
            }
        }
        public string DescriptionTextFontFamily
        {
            get
            {
                return GetPropertyValue("Segoe UI");
            }
            set
            {
                if (DescriptionTextFontFamily == value) return;
                SetPropertyValue(value);
            }
        }

        public int DescriptionTextFontSize
        {
            get
            {
                return GetPropertyValue(24);
            }
            set
            {
                if (DescriptionTextFontSize == value) return;
                SetPropertyValue(value);
            }
        }
        public string DescriptionTextValuePreExpiry
        {
            get
            {
                return GetPropertyValue("Until Expiry");
            }
            set
            {
                if (DescriptionTextValuePreExpiry == value) return;
                SetPropertyValue(value);
            }
        }
        public string DescriptionTextValueAfterExpiry
        {
            get
            {
                return GetPropertyValue("Completed");
            }
            set
            {
                if (DescriptionTextValueAfterExpiry == value) return;
                SetPropertyValue(value);
            }
        }
        public PluginDisplayPropertyOptions.CountdownTimerMode TimerMode
        {
            get
            {
                return GetPropertyValue(PluginDisplayPropertyOptions.CountdownTimerMode.countdown);
            }
            set
            {
                if (TimerMode == value) return;
                SetPropertyValue(value);
                // Re-enables the timer so a countdown that had stopped on expiry starts updating
                // again in the new mode.
                countdownTimer.Enabled = true;
            }
        }
        public int TimerExpiryHour
        {
            get
            {
                return GetPropertyValue(0);
            }
            set
            {
                if (TimerExpiryHour == value) return;
                SetPropertyValue(value);
                // The expiry time is recomputed from both hour and minute, so changing either one
                // restarts the countdown.
                UpdateExpiryTime();
            }
        }
        public int TimerExpiryMinute
        {
            get
            {
                return GetPropertyValue(0);
            }
            set
            {
                if (TimerExpiryMinute == value) return;
                SetPropertyValue(value);
                UpdateExpiryTime();
            }
        }
        public int TimerOffsetHour
        {
            get
            {
                return GetPropertyValue(0);
            }
            set
            {
                if (TimerOffsetHour == value) return;
                SetPropertyValue(value);
            }
        }
        public int TimerOffsetMinute
        {
            get
            {
                return GetPropertyValue(0);
            }
            set
            {
                if (TimerOffsetMinute == value) return;
                SetPropertyValue(value);
            }
        }
        public string CountDownDisplayValue
        {
            get
            {
                return countdownDisplayedValue;
            }
            set
            {
                countdownDisplayedValue = value;
                // Raised on every tick, even when the text has not changed.
                NotifyModelPropertyChanged(nameof(CountDownDisplayValue));
            }
        }
        public string CountDownDescriptionDisplayValue
        {
            get
            {
                return countdownDescDisplayedValue;
            }
            set
            {
                countdownDescDisplayedValue = value;
                NotifyModelPropertyChanged(nameof(CountDownDescriptionDisplayValue));
            }
        }

        #region DisplayPropertiesViewmodel Members

        public override string DisplayPropertiesViewName
        {
            get { return Resources.DisplayPropertiesViewName; }
        }

        #endregion

        #region IDisplayViewModel Members

        /// <summary>
        /// Computes the first expiry time and starts the timer; until this runs the displayed
        /// values stay null.
        /// </summary>
        public override void InitialiseModel()
        {
            UpdateExpiryTime();
        }

        public override string Key
        {
            get
            {
                return "CountdownTimerDisplay";
            }
        }

        #endregion

        #region Hotkey Members

        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // The key handler can fire for other panels too; only the panel whose identifier
            // matches opens its own settings.
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName, PropertyLevel.Display);
            }
        }

        private void RegisterApplicationHotKeys()
        {
            // Binds the ShowDisplayProperties command identifier to this panel's handler.
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties, false);
        }

        #endregion
    }
}
