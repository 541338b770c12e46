/*
 * Keeps one dashboard page's grid of live sessions in step with the dashboard service, the run
 * monitor and the theme manager. The constructor builds the page's columns from the page's
 * parameters, then subscribes to events: session status updates add rows or bind them to grid
 * slots, and parameter data updates format values, colours and icons into the matching cells. In
 * lock-to-grid mode, Reset pre-creates one empty row per slot, and incoming sessions and car
 * status reports are placed by their lock number instead. The row list and both row lookup maps
 * are changed together inside SyncAction, which serialises on one lock. The context menu is
 * rebuilt each time it is shown, and it also drives data logging.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Dashboard.Viewer.Extensions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Metrics;
using ZenteRix.Plugins.Dashboard.Viewer.Properties;
using ZenteRix.Plugins.Dashboard.Viewer.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Signals;

namespace ZenteRix.Plugins.Dashboard.Viewer.ViewModels
{
	internal sealed class PageViewModel 
		: ViewModelBase, IPageViewModel
	{
		#region Constructors

		/// <summary>
		/// The order of the calls at the end matters: SyncModel must fill ParameterColumns before
		/// Reset, because InitialiseSessions builds each slot's cells from those columns. The
		/// default foreground is set before the event subscriptions, so the first update already
		/// has a colour to fall back on.
		/// </summary>
		public PageViewModel(
			IWorkbookService workbookService,
			IDashboardService dashboardService,
			IColumnDefinitionFactory columnDefinitionFactory,
			IDashboardParameterViewModelFactory dashboardParameterViewModelFactory,
			ILiveSessionViewModelFactory liveSessionViewModelFactory,
			IParameterDataViewModelFactory parameterDataViewModelFactory,
			IDispatcherSchedulerProvider schedulerProvider,
			IDashboardIconService iconProvider,
			ISessionLoaderService sessionLoaderService,
			IRunMonitorController runMonitorController,
			ILogger logger,
			IAtlasMetrics metrics,
			IThemeManager themeManager,
			IContextMenuManager contextMenuManager,
			ISignalBus signalBus,
			IDataLoggingServiceFactory dataLoggingServiceFactory,
			IMenuManager menuManager,
			IDashboardPage page)
		{
			this.workbookService = workbookService;
			this.columnDefinitionFactory = columnDefinitionFactory;
			this.dashboardParameterViewModelFactory = dashboardParameterViewModelFactory;
			this.page = page;
			this.sessionLoaderService = sessionLoaderService;
			this.runMonitorController = runMonitorController;
			this.logger = logger;
			this.metrics = metrics;
			this.themeManager = themeManager;
			this.contextMenuManager = contextMenuManager;
			this.signalBus = signalBus;
			this.menuManager = menuManager;

			// The logging service is created with this view model as its argument. Start, Stop and
			// Write are called on it later, and it is disposed with the page.
			dataLoggingService = dataLoggingServiceFactory.Create(this);
			this.dashboardService = dashboardService;
			this.liveSessionViewModelFactory = liveSessionViewModelFactory;
			this.parameterDataViewModelFactory = parameterDataViewModelFactory;
			this.schedulerProvider = schedulerProvider;
			this.iconProvider = iconProvider;

			// Each column here yields one cell per row, in the same order, through
			// CreateParameterDataViewModels.
			ParameterColumns = new DeferredNotificationObservableCollection<IColumnDefinition>();
			liveSessionViewModelsByKey = new ConcurrentDictionary<string, ILiveSessionViewModel>();
			liveSessionViewModelsByLockParameter = new ConcurrentDictionary<int, ILiveSessionViewModel>();
			dashboardParametersByIdentifier = new ConcurrentDictionary<string, IList<IDashboardParameter>>();
			LiveSessions = new DeferredNotificationObservableCollection<ILiveSessionViewModel>();
			// The default view wraps LiveSessions, so rows added to or removed from the collection
			// show up in the sorted view without being copied.
			SortedLiveSessions = CollectionViewSource.GetDefaultView(LiveSessions);
			ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();

			SyncModel();
			UpdateForegroundForCurrentTheme();
			SubscribeToEvents();
			InitialiseCommands();
			Reset();
		}

		#endregion Constructors


		#region Properties

		public bool CanUserSortColumns
		{
			get => canUserSortColumns;
			set
			{
				canUserSortColumns = value;

				NotifyPropertyChanged(nameof(CanUserSortColumns));
			}
		}

		public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; }

		public ICommand DoubleClickCommand { get; private set; }

		public string FontFamily
		{
			get => fontFamily;
			set
			{
				fontFamily = value;
				NotifyPropertyChanged(nameof(FontFamily));
			}
		}

		public int FontSize
		{
			get => fontSize;
			set
			{
				fontSize = value;
				NotifyPropertyChanged(nameof(FontSize));
			}
		}

		public bool IsSelected
		{
			get => isSelected;
			set
			{
				isSelected = value;
				NotifyPropertyChanged(nameof(IsSelected));
			}
		}

		public DeferredNotificationObservableCollection<ILiveSessionViewModel> LiveSessions { get; }

		public string Name
		{
			get => name;
			set
			{
				name = value;
				NotifyPropertyChanged(nameof(Name));
			}
		}

		public DeferredNotificationObservableCollection<IColumnDefinition> ParameterColumns { get; }

		public ILiveSessionViewModel SelectedSession
		{
			get => selectedSession;
			set
			{
				selectedSession = value;
				NotifyPropertyChanged(nameof(SelectedSession));
			}
		}

		public ICommand ShowContextMenuCommand { get; private set; }

		/// <summary>
		/// Every assignment rebuilds the view's sort descriptions, even when the value is
		/// unchanged.
		/// </summary>
		public IColumnDefinition SortColumn
		{
			get => sortColumn;
			set
			{
				sortColumn = value;
				NotifyPropertyChanged(nameof(SortColumn));
				OnSortChanged();
			}
		}

		/// <summary>
		/// The enum value is cast straight to ListSortDirection in OnSortChanged, so its members
		/// must keep the numeric values of Ascending and Descending.
		/// </summary>
		public SortDirection SortDirection
		{
			get => sortDirection;
			set
			{
				sortDirection = value;
				NotifyPropertyChanged(nameof(SortDirection));
				OnSortChanged();
			}
		}

		public ICollectionView SortedLiveSessions { get; }

		#endregion Properties


		#region Indexers

		/// <summary>
		/// Runs a linear search of the row list under the live sessions lock and returns null when
		/// no row has the key. In lock-to-grid mode, a slot that no session has claimed yet has an
		/// empty key.
		/// </summary>
		public ILiveSessionViewModel this[string key]
		{
			get
			{
				ILiveSessionViewModel result = null;

				SyncAction(() => result = LiveSessions.FirstOrDefault(livesession => livesession.Key == key));

				return result;
			}
		}

		#endregion Indexers


		#region Public Methods

		/// <summary>
		/// Clearing and rebuilding happen inside one lock, so an event handler using SyncAction
		/// never sees an empty list halfway between the two steps. In lock-to-grid mode the page
		/// ends up with only empty slots; otherwise it ends up with no rows until sessions report
		/// in.
		/// </summary>
		public void Reset()
		{
			SyncAction(() =>
			           {
				           Clear();
				           InitialiseSessions();
			           });
		}

		/// <summary>
		/// Calling this while logging already runs does nothing, so the main menu is refreshed only
		/// when the state really changes.
		/// </summary>
		public void StartDataLogging()
		{
			if (dataLoggingService.IsRunning)
			{
				return;
			}

			dataLoggingService.Start();
			RefreshDataLoggingMenu();
		}

		/// <summary>
		/// Like StartDataLogging, this is a no-op when logging is not running, so repeated calls do
		/// not stop the service twice.
		/// </summary>
		public void StopDataLogging()
		{
			if (!dataLoggingService.IsRunning)
			{
				return;
			}

			dataLoggingService.Stop();
			RefreshDataLoggingMenu();
		}

		#endregion Public Methods


		#region Overriden Methods

		/// <summary>
		/// Unsubscribing comes first, so no event handler can add a row or write a cell while the
		/// maps and the list are being cleared.
		/// </summary>
		protected override void OnDisposeManagedResources()
		{
			// Remove event subscriptions.
			UnsubscribeFromEvents();

			SyncAction(Clear);

			if (dataLoggingService != null)
			{
				dataLoggingService.Stop();
				dataLoggingService.Dispose();
			}

			base.OnDisposeManagedResources();
		}

		#endregion


		#region Methods

		/// <summary>
		/// The two lookup maps and the visible list must be cleared together, or a map could keep
		/// pointing at a row that is no longer shown. Callers run this through SyncAction.
		/// </summary>
		private void Clear()
		{
			liveSessionViewModelsByKey.Clear();
			liveSessionViewModelsByLockParameter.Clear();
			LiveSessions.Clear();
		}

		/// <summary>
		/// Builds one fresh cell per column, keyed by the column key, so a new row has a cell for
		/// every column in column order.
		/// </summary>
		private IList<IParameterDataViewModel> CreateParameterDataViewModels()
		{
			return ParameterColumns.Select(parameterColumn => parameterDataViewModelFactory.Create(parameterColumn.Key, parameterColumn.Parameter.ParameterIdentifier)).ToList();
		}

		private void CurrentThemeChanged(object sender, ThemeChangedEventArgs e)
		{
			UpdateForegroundForCurrentTheme();
		}

		/// <summary>
		/// Decimal places from 0 to 10 use the fixed table, so 2 gives "0.00" and 3.14159 becomes
		/// "3.14". Any other count falls back to the standard N format: 12 becomes "N12" and -3 is
		/// clamped to "N0". The N format also adds group separators.
		/// </summary>
		private static string FormatData(string valueToFormat, string units, int decimalPlaces)
		{
			if (!DecimalPlaceFormatString.TryGetValue(decimalPlaces, out var format))
			{
				// Always return something
				var decimalPlacesBounded = decimalPlaces < 0 ? 0 : decimalPlaces;
				format = $@"N{decimalPlacesBounded}";
			}

			// Parsing uses the invariant culture, but ToString below uses the current culture, so
			// the decimal separator shown follows the user's settings. Text that does not parse is
			// returned as it is, without units.
			if (!double.TryParse(valueToFormat, NumberStyles.Any, CultureInfo.InvariantCulture, out var output))
			{
				return valueToFormat;
			}

			return output.ToString(format) + units;
		}

		/// <summary>
		/// Only whole numbers that fit in a long are converted, so "5" gives "101" and "5.0" is
		/// returned unchanged. A negative value gives its 64-bit two's complement digits.
		/// </summary>
		private static string FormatDataAsBinary(string valueToFormat)
		{
			if (!long.TryParse(valueToFormat, out var valueAsLong))
			{
				return valueToFormat;
			}

			return Convert.ToString(valueAsLong, 2);
		}

		/// <summary>
		/// The raw value is read as a whole number and passed to ToTimeString with the argument 3.
		/// Any text that is not a whole number is shown unchanged.
		/// </summary>
		private static string FormatDataAsDate(string valueToFormat)
		{
			if (!long.TryParse(valueToFormat, out var valueAsLong))
			{
				return valueToFormat;
			}

			return valueAsLong.ToTimeString(3);
		}

		/// <summary>
		/// Example: "255" with units "h" gives "FFh". Text that is not a whole number is returned
		/// without units.
		/// </summary>
		private static string FormatDataAsHex(string valueToFormat, string units)
		{
			if (!long.TryParse(valueToFormat, out var valueAsLong))
			{
				return valueToFormat;
			}

			return $@"{valueAsLong:X}{units}";
		}

		/// <summary>
		/// Uses the converted value rather than the raw data, and does no number formatting, only
		/// appends the units.
		/// </summary>
		private static string FormatDataUsingConversionValue(string valueToFormat, string units)
		{
			return valueToFormat + units;
		}

		private string FormatParameter(IDashboardParameter dashboardParameter, IDashboardParameterData parameterData)
		{
			// The special flags are applied in sequence, and each one overwrites the previous
			// result, so the last true flag wins. With DisplayHex and UseConversion both set, the
			// converted value is what is shown.
			var specialFormatting = dashboardParameter.DisplayAsDate || dashboardParameter.DisplayHex || dashboardParameter.DisplayBinary || dashboardParameter.UseConversion;
			var returnValue = string.Empty;

			if (dashboardParameter.DisplayAsDate)
			{
				returnValue = FormatDataAsDate(parameterData.RawData);
			}

			if (dashboardParameter.DisplayHex)
			{
				returnValue = FormatDataAsHex(parameterData.RawData, dashboardParameter.Units);
			}

			if (dashboardParameter.DisplayBinary)
			{
				returnValue = FormatDataAsBinary(parameterData.RawData);
			}

			if (dashboardParameter.UseConversion)
			{
				returnValue = FormatDataUsingConversionValue(parameterData.ConvertedValue, dashboardParameter.Units);
			}

			if (!specialFormatting)
			{
				// A multiplier of zero (or one smaller than double.Epsilon in size) means the raw
				// value is used without scaling. Negative multipliers still scale, because the
				// absolute value is tested.
				if (Math.Abs(dashboardParameter.ValueMultiplier) > double.Epsilon)
				{
					// value multiplier > 0
					// if the parameter data raw data is a valid double
					if (double.TryParse(parameterData.RawData, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
					{
						// Example: raw "12.5", multiplier 2, units " kPa" and 1 decimal place. The
						// product 25 is turned into "25", which is parsed again and shown as "25.0
						// kPa".
						returnValue = FormatData((value * dashboardParameter.ValueMultiplier).ToString(CultureInfo.InvariantCulture), dashboardParameter.Units, dashboardParameter.DecimalPlaces);
						return returnValue;
					}
				}

				// This is reached when there is no multiplier, or when the raw text is not a
				// number. In the second case FormatData returns the raw text unchanged.
				returnValue = FormatData(parameterData.RawData, dashboardParameter.Units, dashboardParameter.DecimalPlaces);
			}

			return returnValue;
		}

		/// <summary>
		/// Thresholds form five bands. With MinWarn 10, MinInRange 20, MaxInRange 80 and MaxWarn
		/// 90, the value 95 gets MaxErrorColor, 85 gets MaxWarnColor, 50 gets InRangeColor, 15 gets
		/// MinWarnColor and 5 gets MinErrorColor. Non-numeric text is transparent, which makes the
		/// cell keep the theme's default text colour.
		/// </summary>
		private static Color GetBackgroundColor(string dataValue, IDashboardParameter dashboardParameter)
		{
			// We need to convert the string back to a numeric value to see what we want to display as the background color.
			if (!double.TryParse(dataValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var convertedValue))
			{
				return Colors.Transparent;
			}

			if (convertedValue > dashboardParameter.MaxWarnValue)
			{
				//Out of Range
				return dashboardParameter.MaxErrorColor.ToColor();
			}

			if ((convertedValue > dashboardParameter.MaxInRangeValue) && (convertedValue <= dashboardParameter.MaxWarnValue))
			{
				//Warning Range
				return dashboardParameter.MaxWarnColor.ToColor();
			}

			// Both band edges count as in range, so a value equal to MaxInRangeValue or
			// MinInRangeValue gets InRangeColor.
			if ((convertedValue >= dashboardParameter.MinInRangeValue) && (convertedValue <= dashboardParameter.MaxInRangeValue))
			{
				//In Range 
				return dashboardParameter.InRangeColor.ToColor();
			}

			if ((convertedValue < dashboardParameter.MinInRangeValue) && (convertedValue >= dashboardParameter.MinWarnValue))
			{
				//Warning Range
				return dashboardParameter.MinWarnColor.ToColor();
			}

			if (convertedValue < dashboardParameter.MinWarnValue)
			{
				//out of Range
				return dashboardParameter.MinErrorColor.ToColor();
			}

			//Value Not Known
			return Colors.Transparent;
		}

		/// <summary>
		/// Builds new menu view models on every call, so checked and enabled states reflect the
		/// service state at the moment the menu opens. Start and Stop are only enabled in
		/// lock-to-grid mode, and only one of them is enabled at a time.
		/// </summary>
		private IList<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
		{
			var lockCarsMenuItem = contextMenuManager.CreateMenuItem(Resources.MenuItemLockCarsToGrid,
				true,
				new DelegateCommand(ToggleLockCarsToGrid));
			lockCarsMenuItem.IsChecked = dashboardService.LockCarsToGrid;
			var startMenuItem = contextMenuManager.CreateMenuItem(Resources.MenuItemStart,
				false,
				new DelegateCommand(StartDataLogging));
			startMenuItem.IsEnabled = !dataLoggingService.IsRunning && dashboardService.LockCarsToGrid;

			var stopMenuItem = contextMenuManager.CreateMenuItem(Resources.MenuItemStop,
				false,
				new DelegateCommand(StopDataLogging));
			stopMenuItem.IsEnabled = dataLoggingService.IsRunning && dashboardService.LockCarsToGrid;

			var setThrottleInterval = contextMenuManager.CreateMenuItem(Resources.MenuItemThrottleDataRate, true,
				new DelegateCommand(ToggleThrottleDataRate));
			setThrottleInterval.IsChecked = dashboardService.DataLoggingThrottleEnabled;

			var setThrottleIntervalMilliSeconds = contextMenuManager.CreateMenuItem(Resources.MenuItemSetThrottleInterval, false,
				new DelegateCommand(SetThrottleInterval));

			var dataLoggingMenuItem = contextMenuManager.CreateMenuItem(Resources.MenuItemDataLogging,
				false,
				null);
			dataLoggingMenuItem.AddSubMenu(startMenuItem);
			dataLoggingMenuItem.AddSubMenu(stopMenuItem);
			dataLoggingMenuItem.AddSubMenu(contextMenuManager.CreateMenuSeparator());
			dataLoggingMenuItem.AddSubMenu(setThrottleInterval);
			dataLoggingMenuItem.AddSubMenu(setThrottleIntervalMilliSeconds);

			// Items specific to the current loader are added only for a selected row, and a
			// separator is placed before them only when there is at least one.
			IList<IContextMenuItemViewModel> sessionMenuItems = new List<IContextMenuItemViewModel>();
			if (SelectedSession != null)
			{
				sessionMenuItems = sessionLoaderService.GetContextMenuItemsForCurrentLoader(SelectedSession.Key);
			}

			var result = new List<IContextMenuItemViewModel>
			             {
				             contextMenuManager.CreateMenuItem(Resources.MenuItemSelectConfigurationFile,
				                                               false,
				                                               new DelegateCommand(dashboardService.SelectConfigurationFile)),
				             lockCarsMenuItem,
				             contextMenuManager.CreateMenuItem(Resources.MenuItemClearStaleSessions,
				                                               false,
				                                               new DelegateCommand(dashboardService.ClearStaleSessions)),
				             contextMenuManager.CreateMenuItem(Resources.MenuItemSaveDashboardConfiguration, false, new DelegateCommand(SaveConfigurationFile)),
				             dataLoggingMenuItem
			             };

			if (sessionMenuItems.Any())
			{
				result.Add(contextMenuManager.CreateMenuSeparator());
				result.AddRange(sessionMenuItems);
			}


			return result;
		}

		/// <summary>
		/// Each band is used only when its icon index is 0 or more; otherwise the check falls
		/// through to the next rule. For example, a value above MaxWarn with no MaxError icon falls
		/// to the MaxWarn icon, because that test has no upper bound. After the bands comes a trend
		/// icon, comparing against the previous raw value, then the constant icon, then -1.
		/// </summary>
		private static int GetIconIndex(string newDataValue, string lastDataValue, IDashboardParameter dashboardParameterDefinition)
		{
			// When receiving a non-number.
			if (!double.TryParse(newDataValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var convertedValue))
			{
				return -1;
			}

			// If we are dealing with a numeric value, then we need to evaluate it and return the appropriate icon.
			// Out of Range
			if (convertedValue > dashboardParameterDefinition.MaxWarnValue && dashboardParameterDefinition.MaxErrorIconIndex >= 0)
			{
				return dashboardParameterDefinition.MaxErrorIconIndex;
			}

			if ((convertedValue > dashboardParameterDefinition.MaxInRangeValue) &&
			    dashboardParameterDefinition.MaxWarnIconIndex >= 0)
			{
				return dashboardParameterDefinition.MaxWarnIconIndex;
			}

			if ((convertedValue >= dashboardParameterDefinition.MinInRangeValue) && (convertedValue <= dashboardParameterDefinition.MaxInRangeValue) &&
			    dashboardParameterDefinition.InRangeIconIndex >= 0)
			{
				return dashboardParameterDefinition.InRangeIconIndex;
			}

			if ((convertedValue < dashboardParameterDefinition.MinInRangeValue) && (convertedValue >= dashboardParameterDefinition.MinWarnValue) &&
			    dashboardParameterDefinition.MinWarnIconIndex >= 0)
			{
				return dashboardParameterDefinition.MinWarnIconIndex;
			}

			if (convertedValue < dashboardParameterDefinition.MinWarnValue && dashboardParameterDefinition.MinErrorIconIndex >= 0)
			{
				return dashboardParameterDefinition.MinErrorIconIndex;
			}

			// Trend icons are only tried when no range icon applied and the previous value is a
			// number. An equal value falls through to ConstIconIndex.
			if (double.TryParse(lastDataValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var oldConvertedValue))
			{
				if (dashboardParameterDefinition.UpValueIconIndex >= 0 && (convertedValue > oldConvertedValue && dashboardParameterDefinition.UpValueIconIndex >= 0))
				{
					return dashboardParameterDefinition.UpValueIconIndex;
				}

				if (dashboardParameterDefinition.DownValueIconIndex >= 0 && (convertedValue < oldConvertedValue && dashboardParameterDefinition.DownValueIconIndex >= 0))
				{
					return dashboardParameterDefinition.DownValueIconIndex;
				}
			}

			if (dashboardParameterDefinition.ConstIconIndex >= 0)
			{
				return dashboardParameterDefinition.ConstIconIndex;
			}

			return -1;
		}

		/// <summary>
		/// The double-click command takes the modifier keys pressed, which choose the load strategy
		/// in OnDoubleClick.
		/// </summary>
		private void InitialiseCommands()
		{
			DoubleClickCommand = new DelegateCommand<ModifierKeys>(OnDoubleClick);
			ShowContextMenuCommand = new DelegateCommand(InitialiseContextMenu);
		}


		/// <summary>
		/// The lock stops two context menu requests from clearing and refilling the collection at
		/// the same time.
		/// </summary>
		private void InitialiseContextMenu()
		{
			// Its just easier to clear the collection and re-add the menu items.
			// Not performance critical as done rarely.
			lock (contextMenuItemsLock)
			{
				ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
			}
		}

		/// <summary>
		/// Only lock-to-grid mode with a positive slot count creates rows. For example,
		/// LockGridsMaxSessions 4 gives four rows with empty keys, mapped from slot numbers 1 to 4
		/// to LiveSessions[0] to [3]. Sessions claim these rows later by their lock number. Any
		/// other case leaves the page empty.
		/// </summary>
		private void InitialiseSessions()
		{
			if (!dashboardService.LockCarsToGrid)
			{
				return;
			}

			var maxCars = dashboardService.Configuration.Options.LockGridsMaxSessions;
			if (maxCars <= 0)
			{
				return;
			}

			// We know we need to fill in all the slots for where we expect
			// cars to go.
			liveSessionViewModelsByLockParameter.Clear();
			var liveSessions = new List<ILiveSessionViewModel>();

			for (var lockGridNumber = 1; lockGridNumber <= maxCars; lockGridNumber++)
			{
				var liveSession = liveSessionViewModelFactory.Create(string.Empty, CreateParameterDataViewModels());

				liveSessions.Add(liveSession);
				liveSessionViewModelsByLockParameter[lockGridNumber] = liveSession;
			}

			// The key map is cleared because no session is bound to any of the new empty slots
			// yet.
			liveSessionViewModelsByKey.Clear();
			LiveSessions.ClearAndAddRange(liveSessions);
		}

		/// <summary>
		/// Control is tested before Shift, so Ctrl+Shift loads a drill-down. A plain double-click
		/// loads live. Nothing happens when no row is selected or when the service no longer knows
		/// the row's key.
		/// </summary>
		private void OnDoubleClick(ModifierKeys modifierKeys)
		{
			if (SelectedSession == null)
				// Don't have a selected session.
			{
				return;
			}

			var session = dashboardService.GetSession(SelectedSession.Key);
			if (session == null)
				// Didn't find a session.
			{
				return;
			}

			var visibleParameters = workbookService.GetAllParametersOnVisiblePages();
			if ((modifierKeys & ModifierKeys.Control) != 0)
			{
				sessionLoaderService.LoadSession(session, visibleParameters, SessionLoadStrategy.LoadDrillDown);
				return;
			}

			if ((modifierKeys & ModifierKeys.Shift) != 0)
			{
				sessionLoaderService.LoadSession(session, visibleParameters, SessionLoadStrategy.LoadLiveAndDrillDownMulti);
				return;
			}

			sessionLoaderService.LoadSession(session, visibleParameters, SessionLoadStrategy.LoadLive);
		}

		private void OnSortChanged()
		{
			// DeferRefresh applies the clear and the add as one re-sort when the using block ends.
			// A null SortColumn leaves the view unsorted.
			using (SortedLiveSessions.DeferRefresh())
			{
				SortedLiveSessions.SortDescriptions.Clear();
				if (SortColumn != null)
				{
					SortedLiveSessions.SortDescriptions.Add(new SortDescription(SortColumn.Name, (ListSortDirection)SortDirection));
				}
			}
		}

		/// <summary>
		/// Each processed message writes one logging record, but only for the selected page, so a
		/// page that is not selected adds nothing to the log.
		/// </summary>
		private void ParameterDataMessageProcessed(object sender, ParameterDataMessageProcessedEventArgs e)
		{
			if (IsSelected && dataLoggingService.IsRunning)
			{
				dataLoggingService.Write();
			}
		}

		/// <summary>
		/// Updates are dropped for sessions that have no row yet, and for parameters that no column
		/// on this page shows. One identifier can back several columns, so every matching cell is
		/// updated from the same data.
		/// </summary>
		private void ParameterDataUpdated(object sender, ParameterDataUpdatedEventArgs e)
		{
			var session = e.Session;
			var sessionKey = session.Key;

			if (!liveSessionViewModelsByKey.TryGetValue(sessionKey, out var liveSessionViewModel))
			{
				return;
			}

			var data = e.Data;
			if (data == null)
			{
				return;
			}

			// We don't want to get the data to compute this for each parameter data.
			var isStale = data.IsStale(session.EndTime) || session.IsStale;

			if (!dashboardParametersByIdentifier.TryGetValue(data.Name, out var dashboardParameters))
			{
				return;
			}

			foreach (var dashboardParameter in dashboardParameters)
			{
				var parameterDataViewModel = liveSessionViewModel[dashboardParameter.Key];
				if (parameterDataViewModel == null)
					// Don't have the data we need to process.
				{
					continue;
				}

				var displayData = FormatParameter(dashboardParameter, data);
				var backgroundColor = GetBackgroundColor(data.RawData, dashboardParameter);
				// Cells with a range colour get white text when the colour's perceived brightness
				// is under 130, and black text otherwise. Cells without a range colour use the
				// theme's default text colour.
				var foregroundColor = backgroundColor != Colors.Transparent ? PerceivedBrightness(backgroundColor) < 130 ? Colors.White : Colors.Black : defaultForegroundColor;

				// An empty formatted value is shown as a dash, so a cell never looks blank once
				// data has arrived.
				parameterDataViewModel.DisplayData = string.IsNullOrEmpty(displayData) ? "-" : displayData;
				parameterDataViewModel.Width = dashboardParameter.Width;
				parameterDataViewModel.RawData = data.RawData;
				parameterDataViewModel.BackgroundColor = backgroundColor;
				parameterDataViewModel.ForegroundColor = foregroundColor;
				parameterDataViewModel.IsStale = isStale;
				parameterDataViewModel.ShowTooltip = dashboardParameter.ShowTooltip;
				parameterDataViewModel.Timestamp = data.Timestamp;

				var iconIndex = GetIconIndex(data.RawData, data.PreviousRawData, dashboardParameter);
				parameterDataViewModel.IconIndex = iconIndex;

				parameterDataViewModel.Icon = iconProvider.GetIconForIndex(iconIndex);

				if (dashboardParameter.ShowTooltip)
				{
					// The tooltip repeats the text shown in the cell, and is only updated when the
					// column asks for a tooltip.
					parameterDataViewModel.TooltipText = parameterDataViewModel.DisplayData;
				}
			}
		}

		/// <summary>Calculates the perceived brightness of a color.</summary>
		private static int PerceivedBrightness(Color color)
		{
			// Takes a weighted root mean square of the channels, with green weighted most. Pure
			// red gives about 139 (black text), pure blue gives about 86 (white text) and pure
			// green gives about 195.
			return (int)Math.Sqrt(color.R * color.R * 0.299 + color.G * color.G * 0.587 + color.B * color.B * 0.114);
		}


		/// <summary>
		/// Keeps the application's main menu Start and Stop items consistent with the same rule the
		/// context menu uses. The items are looked up by their resource captions along the Tools
		/// path.
		/// </summary>
		private void RefreshDataLoggingMenu()
		{
			var startMenu = menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging, Resources.MenuItemStart);
			startMenu.IsEnabled = !dataLoggingService.IsRunning && dashboardService.LockCarsToGrid;
			var stopMenu = menuManager.FindMenuItemFromPath(Resources.MenuItemTools, Resources.MenuItemDashboardViewer, Resources.MenuItemDataLogging, Resources.MenuItemStop);
			stopMenu.IsEnabled = dataLoggingService.IsRunning && dashboardService.LockCarsToGrid;
		}

		/// <summary>
		/// The lock serialises car status events, and the metric timer spans all processing,
		/// including early returns, because it is disposed by the using block. No work is done
		/// unless the status, driver and car parameters and the lock grid parameter are all
		/// configured.
		/// </summary>
		private void RunMonitorCarStatusUpdated(object sender, CarStatusUpdatedEventArgs e)
		{
			lock (runMonitorCarStatusUpdatedLock)
			{
				using (metrics.GetMetricTimer(MetricDefinitions.CarStatusResponseProcessTime))
				{
					var carStatusDetails = e.CarStatusDetails;
					if (carStatusDetails == null || !carStatusDetails.Any())
					{
						return;
					}

					// The user may reconfigure this in the lifetime of the model.
					// It does not make sense for this to belong to the page view model itself.
					var statusParameter = dashboardService.Configuration.RunMonitor.StatusParameter;
					if (string.IsNullOrEmpty(statusParameter))
					{
						return;
					}

					var driverParameter = dashboardService.Configuration.RunMonitor.DriverParameter;
					if (string.IsNullOrEmpty(driverParameter))
					{
						return;
					}

					var carParameter = dashboardService.Configuration.RunMonitor.CarParameter;
					if (string.IsNullOrEmpty(carParameter))
					{
						return;
					}

					var lockCarParameter = dashboardService.Configuration.Options.LockGridsParameter;
					if (lockCarParameter == null)
					{
						// Indicator that if something fails to load then the feature won't work as it should.
						return;
					}

					// Without lock-to-grid, rows are matched to reports by comparing the text
					// shown in the lock parameter cell with each report's lock number, so only
					// rows that already exist and show that cell get a status.
					if (!dashboardService.LockCarsToGrid)
					{
						// Dealing with dynamically added and removed cars on a page.
						// We can only initialise their status state if they already are a LiveSessionViewModel.
						// However we need to really set their status.
						foreach (var liveSessionViewModelItem in liveSessionViewModelsByKey)
						{
							var liveSessionViewModel = liveSessionViewModelItem.Value;
							var lockCarParameterData = liveSessionViewModel[lockCarParameter];
							if (lockCarParameterData == null)
							{
								continue;
							}

							var lockCarNumber = lockCarParameterData.DisplayData;
							var carStatusDetail = carStatusDetails.FirstOrDefault(carStatusDetail => carStatusDetail.LockCarNumber == lockCarNumber);
							if (carStatusDetail == null)
							{
								continue;
							}

							//Its fine to be in an override situation.
							UpdateCarStatusData(statusParameter, carStatusDetail, liveSessionViewModel);
						}

						return;
					}

					// In lock-to-grid mode, each report is routed by its numeric lock number to
					// the slot of the same number. Reports that do not parse, or that have no
					// slot, are skipped.
					foreach (var carStatusDetail in carStatusDetails)
					{
						// Cars in LoCkCarsToGrid mode are promised to come up in order of Lock Number, once configured to return the right number of results.
						if (!int.TryParse(carStatusDetail.LockCarNumber, out var lockCarNumber))
						{
							continue;
						}

						if (!liveSessionViewModelsByLockParameter.TryGetValue(lockCarNumber, out var liveSessionViewModel))
							// Don't have the data we need to process.
						{
							continue;
						}

						if (!UpdateCarStatusData(statusParameter, carStatusDetail, liveSessionViewModel))
						{
							continue;
						}

						// A slot already claimed by a live session gets only its status cell
						// updated here. Its lock, driver and car cells come from live data, so
						// they are filled from the report only while the slot is still empty.
						if (!string.IsNullOrEmpty(liveSessionViewModel.Key))
						{
							//We refuse to show partial information here.
							continue;
						}

						var lockCarParameterData = liveSessionViewModel[lockCarParameter];
						if (lockCarParameterData != null)
						{
							lockCarParameterData.DisplayData = carStatusDetail.LockCarNumber;
							lockCarParameterData.ForegroundColor = defaultForegroundColor;
						}

						var driverCarParameterData = liveSessionViewModel[driverParameter];
						if (driverCarParameterData != null)
						{
							driverCarParameterData.DisplayData = carStatusDetail.DriverInitials;
							driverCarParameterData.ForegroundColor = defaultForegroundColor;
						}

						var carNumber = liveSessionViewModel[carParameter];
						if (carNumber != null)
						{
							carNumber.DisplayData = carStatusDetail.CarNumber;
							carNumber.ForegroundColor = defaultForegroundColor;
						}
					}
				}
			}
		}

		//This method saves the active configuration file back over atself.
		private void SaveConfigurationFile()
		{
			signalBus.Send(new SaveConfigurationFile());
		}

		/// <summary>
		/// Only the row-level stale flag changes here. Cell stale flags are refreshed on the next
		/// parameter data update.
		/// </summary>
		private void SessionStaleStateChanged(object sender, SessionStaleStateChangedEventArgs e)
		{
			if (!liveSessionViewModelsByKey.TryGetValue(e.Session.Key, out var liveSessionViewModel))
			{
				return;
			}

			liveSessionViewModel.IsStale = e.Session.IsStale;
		}

		/// <summary>
		/// Without lock-to-grid, a new key gets a new row, added on the dispatcher. With
		/// lock-to-grid, the session claims the existing slot numbered by its lock parameter. A
		/// session already in the key map is left alone in both modes.
		/// </summary>
		private void SessionStatusUpdated(object sender, SessionStatusUpdatedEventArgs e)
		{
			var session = e.Session;
			var sessionKey = session.Key;
			var lockCarsToGrid = dashboardService.LockCarsToGrid;

			if (liveSessionViewModelsByKey.TryGetValue(sessionKey, out var liveSessionViewModel))
			{
				// If we are not locking, we will already have a view model for the Session's Key.  We don't need to do anything.
				return;
			}

			if (!lockCarsToGrid)
			{
				// Create the live session and put it into the ui list of live sessions.
				liveSessionViewModel = liveSessionViewModelFactory.Create(sessionKey, CreateParameterDataViewModels());
				// The row is added later on the dispatcher, so several status updates for the same
				// key can each create a row before any is added. TryAdd inside SyncAction keeps
				// only the first, and the others are never shown.
				Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
				                                                 {
					                                                 SyncAction(() =>
					                                                            {
						                                                            if (liveSessionViewModelsByKey.TryAdd(sessionKey, liveSessionViewModel))
						                                                            {
							                                                            LiveSessions.Add(liveSessionViewModel);
						                                                            }
					                                                            });
				                                                 });
				return;
			}

			var lockCarParameter = dashboardService.Configuration.Options.LockGridsParameter;
			if (string.IsNullOrEmpty(lockCarParameter))
				// If it is not then we cannot determine the uniqueness of a session, and this would be a mistake, Lock Grid Params should be unique and integers.
			{
				return;
			}

			// Not all messages carry the lock parameter, so we will not throw any warnings if it is not there.
			var lockCarParameterData = session[lockCarParameter];
			if (lockCarParameterData == null)
			{
				return;
			}

			// The lock parameter must be a whole number greater than zero. For example "3" selects
			// slot 3, while "3.0" or "0" is ignored.
			if (!int.TryParse(lockCarParameterData.RawData, out var lockParameterValue))
			{
				return;
			}

			// Protection against numbers outside the grid slots, which start at 1.
			if (lockParameterValue <= 0)
			{
				return;
			}

			// When slot 3 belongs to key "A" and key "B" now reports lock number 3, "A" is removed
			// from the key map. Data for "A" then stops reaching the row that "B" is about to take
			// over.
			if (liveSessionViewModelsByLockParameter.TryGetValue(lockParameterValue, out var gridSlotSessionViewModel) && gridSlotSessionViewModel.Key != sessionKey)
			{
				// Removed the old session from the concurrent dictionary
				liveSessionViewModelsByKey.TryRemove(liveSessionViewModelsByLockParameter[lockParameterValue].Key, out var orphanedSession);
			}

			SyncAction(() =>
			           {
				           // A lock number larger than the slot count is ignored. With 4 slots,
				           // lock number 5 changes nothing.
				           if (LiveSessions.Count < lockParameterValue)
				           {
					           // Someone has given us a non-sensical answer.
					           return;
				           }

				           // The cars will arrive in order.
				           liveSessionViewModel = LiveSessions[lockParameterValue - 1];

				           liveSessionViewModel.Key = sessionKey;
				           liveSessionViewModelsByKey.TryAdd(sessionKey, liveSessionViewModel);

				           // Removed the old session from the dictionary indexed by the lockparameter value, and replace with the new one.
				           liveSessionViewModelsByLockParameter[lockParameterValue] = liveSessionViewModel;
			           });
		}

		/// <summary>
		/// Only sends a signal; what handles the interval is not set on this page.
		/// </summary>
		private void SetThrottleInterval() {signalBus.Send(new SetThrottleInterval());}

		private void SubscribeToEvents()
		{
			dashboardService.SessionStatusUpdated += SessionStatusUpdated;
			dashboardService.ParameterDataUpdated += ParameterDataUpdated;
			dashboardService.ParameterDataMessageProcessed += ParameterDataMessageProcessed;
			dashboardService.SessionStaleStateChanged += SessionStaleStateChanged;
			runMonitorController.CarStatusUpdated += RunMonitorCarStatusUpdated;
			themeManager.CurrentThemeChanged += CurrentThemeChanged;
		}

		/// <summary>
		/// Every change to the row list and the lookup maps that must stay consistent goes through
		/// this lock, including the indexer's read.
		/// </summary>
		private void SyncAction(Action action)
		{
			lock (liveSessionsLock)
			{
				action();
			}
		}

		/// <summary>
		///     Takes the model open in Core AF to make our live bindings into.
		/// </summary>
		private void SyncModel()
		{
			// Rebuilds the identifier map from scratch and gives each column a running index from
			// 0 in page order. Parameters sharing an identifier are collected under one entry, so
			// one data update can reach every column that shows it.
			Name = page.Name;

			var parameterColumns = new List<IColumnDefinition>();
			var columnIndex = 0;
			dashboardParametersByIdentifier.Clear();
			foreach (var dashboardParameter in page.Parameters)
			{
				if (!dashboardParametersByIdentifier.TryGetValue(dashboardParameter.Identifier, out var parameters))
				{
					parameters = new List<IDashboardParameter>();
					dashboardParametersByIdentifier.TryAdd(dashboardParameter.Identifier, parameters);
				}

				parameters.Add(dashboardParameter);

				var dashboardParameterViewModel = dashboardParameterViewModelFactory.Create(dashboardParameter);
				// The column takes the dashboard parameter key as its key, and the display
				// identifier wrapped in square brackets.
				var parameterColumn = columnDefinitionFactory.Create(dashboardParameter.Key, dashboardParameterViewModel, $@"[{dashboardParameterViewModel.ParameterIdentifier}]", columnIndex++);
				parameterColumns.Add(parameterColumn);
			}

			ParameterColumns.ClearAndAddRange(parameterColumns);
		}

		/// <summary>
		/// Flipping the service flag does not rebuild the rows here; the slots only change when
		/// Reset runs.
		/// </summary>
		private void ToggleLockCarsToGrid()
		{
			dashboardService.LockCarsToGrid = !dashboardService.LockCarsToGrid;
		}

		private void ToggleThrottleDataRate()
		{
			dashboardService.DataLoggingThrottleEnabled = !dashboardService.DataLoggingThrottleEnabled;
		}

		private void UnsubscribeFromEvents()
		{
			dashboardService.SessionStatusUpdated -= SessionStatusUpdated;
			dashboardService.ParameterDataUpdated -= ParameterDataUpdated;
			dashboardService.ParameterDataMessageProcessed -= ParameterDataMessageProcessed;
			dashboardService.SessionStaleStateChanged -= SessionStaleStateChanged;
			runMonitorController.CarStatusUpdated -= RunMonitorCarStatusUpdated;
			themeManager.CurrentThemeChanged -= CurrentThemeChanged;
		}

		/// <summary>
		/// Returns false when the row has no cell for the status parameter, or when no column on
		/// the page uses that identifier. The caller then skips the row's other cells. The cell's
		/// raw data becomes the status as an integer, and the icon comes from the run monitor
		/// configuration.
		/// </summary>
		private bool UpdateCarStatusData(string carStatusParameter, CarStatus carStatus, ILiveSessionViewModel liveSessionViewModel)
		{
			var carStatusParameterData = liveSessionViewModel[carStatusParameter];
			if (carStatusParameterData == null)
				// Don't have the data we need to process.
			{
				return false;
			}

			if (!dashboardParametersByIdentifier.TryGetValue(carStatusParameter, out var dashboardParameters))
			{
				return false;
			}

			// Every column with this identifier writes the same cell, so the tooltip flag of the
			// last column in page order wins.
			foreach (var dashboardParameter in dashboardParameters)
			{
				if (dashboardParameter.ShowTooltip)
				{
					// The tooltip has the form "lock number: No. car number initials - status",
					// for example "3: No. 44 AB - " followed by the status name.
					carStatusParameterData.TooltipText = $@"{carStatus.LockCarNumber}: No. {carStatus.CarNumber} {carStatus.DriverInitials} - {carStatus.Status}";
				}

				// Creates opaque numbers
				carStatusParameterData.RawData = ((int)carStatus.Status).ToString(CultureInfo.InvariantCulture);
				var iconIndex = carStatus.Status.ToIconIndex(dashboardService.Configuration.RunMonitor);
				carStatusParameterData.IconIndex = iconIndex;
				carStatusParameterData.Icon = iconProvider.GetIconForIndex(iconIndex);

				carStatusParameterData.ShowTooltip = dashboardParameter.ShowTooltip;
			}

			return true;
		}

		private void UpdateForegroundForCurrentTheme()
		{
			// Any theme whose name contains "Dark", ignoring case, gives white default text; every
			// other theme gives black.
			var isDarkTheme = themeManager.CurrentTheme.Contains("Dark", StringComparison.InvariantCultureIgnoreCase);
			defaultForegroundColor = isDarkTheme ? Colors.White : Colors.Black;
		}

		#endregion Methods


		#region Fields
		/// <summary>
		/// Maps decimal places 0 to 10 to custom formats that always show exactly that many
		/// decimals and no group separators. Other counts are handled by the fallback in
		/// FormatData.
		/// </summary>
		private static readonly IDictionary<int, string> DecimalPlaceFormatString = new Dictionary<int, string>()
		{
			{ 0, "0"			},
			{ 1, "0.0"			},
			{ 2, "0.00"			},
			{ 3, "0.000"		},
			{ 4, "0.0000"		},
			{ 5, "0.00000"		},
			{ 6, "0.000000"		},
			{ 7, "0.0000000"	},
			{ 8, "0.00000000"	},
			{ 9, "0.000000000"	},
			{ 10, "0.0000000000" }
		};

		private readonly IColumnDefinitionFactory columnDefinitionFactory;
		private readonly IDashboardParameterViewModelFactory dashboardParameterViewModelFactory;
		private readonly IParameterDataViewModelFactory parameterDataViewModelFactory;
		private readonly IWorkbookService workbookService;
		private readonly IDashboardService dashboardService;
		private readonly ISessionLoaderService sessionLoaderService;
		private readonly ILogger logger;
		private readonly IAtlasMetrics metrics;
		private readonly IThemeManager themeManager;
		private readonly IContextMenuManager contextMenuManager;
		private readonly ISignalBus signalBus;
		private readonly IMenuManager menuManager;
		private readonly IDashboardPage page;

		/// <summary>
		/// Identifier to every dashboard parameter (column) on this page that shows it. It is
		/// filled once by SyncModel and only read after that.
		/// </summary>
		private readonly ConcurrentDictionary<string, IList<IDashboardParameter>> dashboardParametersByIdentifier;
		private readonly IDashboardIconService iconProvider;

		private readonly ILiveSessionViewModelFactory liveSessionViewModelFactory;
		/// <summary>
		/// Session key to row. Only sessions in this map receive parameter data and stale updates.
		/// </summary>
		private readonly ConcurrentDictionary<string, ILiveSessionViewModel> liveSessionViewModelsByKey;
		/// <summary>
		/// Slot number, starting at 1, to row, used only in lock-to-grid mode. It is kept in step
		/// with LiveSessions positions inside SyncAction.
		/// </summary>
		private readonly ConcurrentDictionary<int, ILiveSessionViewModel> liveSessionViewModelsByLockParameter;
		private readonly IRunMonitorController runMonitorController;
		private readonly IDispatcherSchedulerProvider schedulerProvider;


		private readonly IDataLoggingService dataLoggingService;

		private readonly object contextMenuItemsLock = new();
		/// <summary>
		/// Guards LiveSessions together with both row maps; see SyncAction.
		/// </summary>
		private readonly object liveSessionsLock = new();
		private readonly object runMonitorCarStatusUpdatedLock = new();
		private bool canUserSortColumns;
		/// <summary>
		/// Text colour for cells without a range colour and for fields filled from car status. It
		/// is set from the theme name and changes when the theme changes.
		/// </summary>
		private Color defaultForegroundColor;
		private string fontFamily;
		private int fontSize;
		private bool isSelected;
		private string name;
		private ILiveSessionViewModel selectedSession;
		private IColumnDefinition sortColumn;
		private SortDirection sortDirection;
		#endregion
	}
}
