/*
 * Backs the parameter browser window. It mirrors an IParameterBrowserController into bindable
 * collections (the parameter group tree, the filtered parameter list, the grid columns and the
 * column context menu). It also pushes user choices such as filter text, type filters and the
 * selected group back to that controller. Handlers that replace bound collections schedule that
 * work on the dispatcher, and the isRebuilding and rebuildPending flags merge bursts of
 * filtered-list changes into rebuilds that run one at a time. sessionList, guarded by
 * sessionsLock, holds view models for the current composite session container and is shared with
 * each ParameterSetViewModel through a snapshot callback. Layout is read in the constructor and
 * written by SaveLayout, which is registered with the shutdown registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.ParameterBrowser.Behaviors;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;
using ActiproSoftware.Windows;
using ZenteRix.Plugins.ParameterBrowser.Properties;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.ParameterBrowser.ViewModels
{
	internal sealed class ParameterBrowserViewModel : ParameterBrowserViewModelBase, IParameterBrowserViewModel, IDisposable
	{
		private const double NameColumnDefaultWidth = 220;
		private const double DescriptionColumnDefaultWidth = 350;
		private const double UnitsColumnDefaultWidth = 100;
		private const double StandardColumnDefaultWidth = 50;
		private const double SmallColumnDefaultWidth = 20;

		private readonly IActiveDisplayManager activeDisplayManager;
		private readonly IConfigurationService configurationService;
		private readonly IContextMenuManager contextMenuManager;
		private readonly ILogger logger;
		private readonly IParameterBrowserController parameterBrowserController;
		private readonly IParameterPropertiesController parameterPropertiesController;
		private readonly IParameterPropertyService parameterPropertyService;
		private readonly IDispatcherSchedulerProvider schedulerProvider;
		private readonly IShutdownProcessRegistry shutdownProcessRegistry;
		private readonly ISignalBus signalBus;
		private readonly IWindowLayoutSerializer windowLayoutSerializer;
		private readonly IWorkbookService workbookService;
		/// <summary>
		/// Keyed by the backslash-joined path of group identifiers, e.g. "A\B" for group B inside
		/// group A. SynchroniseParameterGroups uses it to reach a nested group's child collection
		/// without walking the tree, and it must be cleared together with ParameterGroupViewModels.
		/// </summary>
		private readonly IDictionary<string, ParameterGroupViewModel> existingFlattenedParameterGroupViewModels;
		private readonly object existingParameterGroupViewModelsLock;
		/// <summary>
		/// Columns the user has hidden. Together with Columns it always holds the full set of
		/// column definitions, and SaveLayout and the context menu use both.
		/// </summary>
		private readonly List<ParameterBrowserColumnDefinition> hiddenColumns;
		/// <summary>
		/// Guards isRebuilding and rebuildPending, which OnControllerFilteredParametersChanged sets
		/// from the calling thread and clears on the dispatcher.
		/// </summary>
		private readonly object isRebuildingLock;
		/// <summary>
		/// One view model per composite session of the current container, in container order. More
		/// than one entry means a compare set.
		/// </summary>
		private readonly List<ICompositeSessionControllerViewModel> sessionList;
		private readonly object sessionsLock;
		private ICompositeSessionContainerController currentCompositeSessionContainerController;
		private string filterText;
		private bool hasKeyboardFocus;
		private double height;
		private bool isParameterBrowserVisible;
		private bool isRebuilding;
		private bool rebuildPending;
		private double left;
		/// <summary>
		/// Set when the controller refreshes while the window is hidden. The
		/// IsParameterBrowserVisible setter runs the deferred refresh and clears the flag.
		/// </summary>
		private bool needsParameterBrowserControllerRefresh;
		private bool parameterGridHasFocus;
		private GridLength parameterGroupColumnWidth;
		private GridLength parameterListColumnWidth;
		private IDisposable parameterPropertyChangedSubscription;
		private bool searchBoxHasFocus;
		private bool searchDisabled;
		private ParameterSetViewModel selectedParameter;
		private GridLength selectedParameterColumnWidth;
		private IParameterGroupViewModel selectedParameterGroupViewModel;
		private ISelectedParameterPresenterView selectedParameterPresenter;
		private IList<ParameterSetViewModel> selectedParameters;
		private bool showExpanderColumn;
		private bool showFunctions;
		private bool showSlowRowParameters;
		private bool showVirtualParameters;
		private double top;
		private double width;
		private WindowState windowState;

		public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ColumnContextMenuItemViewModels { get; }

		public DeferredNotificationObservableCollection<ParameterBrowserColumnDefinition> Columns { get; }

		public DeferrableObservableCollection<IParameterGroupViewModel> ParameterGroupViewModels { get; }

		public DeferredNotificationObservableCollection<ParameterSetViewModel> Parameters { get; }

		public ParameterBrowserViewModel(
			ILogger logger,
			IParameterBrowserController parameterBrowserController,
			IParameterPropertiesController parameterPropertiesController,
			IConfigurationService configurationService,
			IShutdownProcessRegistry shutdownProcessRegistry,
			IWindowLayoutSerializer windowLayoutSerializer,
			IActiveDisplayManager activeDisplayManager,
			IDispatcherSchedulerProvider schedulerProvider,
			IWorkbookService workbookService,
			IParameterPropertyService parameterPropertyService,
			ISignalBus signalBus,
			IContextMenuManager contextMenuManager
			)
		{
			// The identifier keys the shutdown registration, so it must exist before Register is
			// called and must stay unchanged until Unregister runs in OnDisposeManagedResources.
			InstanceIdentifier = Guid.NewGuid();

			this.logger = logger;
			this.parameterBrowserController = parameterBrowserController;
			this.parameterPropertiesController = parameterPropertiesController;
			this.configurationService = configurationService;
			this.shutdownProcessRegistry = shutdownProcessRegistry;
			this.windowLayoutSerializer = windowLayoutSerializer;
			this.activeDisplayManager = activeDisplayManager;
			this.schedulerProvider = schedulerProvider;
			this.workbookService = workbookService;
			this.parameterPropertyService = parameterPropertyService;
			this.signalBus = signalBus;
			this.contextMenuManager = contextMenuManager;

			ShowParameterPropertiesWindowCommand = new DelegateCommand(ExecuteShowParameterPropertiesWindow);
			ClearGlobalPropertyCommand = new DelegateCommand<object>(ExecuteClearGlobalProperty, CanExecuteClearGlobalProperty);
			ClearFilterTextCommand = new DelegateCommand(ExecuteClearFilterTextCommand);
			AddParametersCommand = new DelegateCommand(AddSelectedParametersToActiveDisplay);
			EscapeKeyCommand = new DelegateCommand<IWindow>(ExecuteEscapeKeyCommand, null);
			EnterKeyCommand = new DelegateCommand(ExecuteEnterKeyCommand);
			DownKeyCommand = new DelegateCommand(ExecuteDownKeyCommand);
			UpKeyCommand = new DelegateCommand(ExecuteUpKeyCommand);
			ToggleColumnVisibility = new DelegateCommand<string>(ToggleColumnVisibilityExecuted, null);

			existingFlattenedParameterGroupViewModels = new Dictionary<string, ParameterGroupViewModel>();
			existingParameterGroupViewModelsLock = new object();
			hiddenColumns = new List<ParameterBrowserColumnDefinition>();
			isRebuildingLock = new object();
			sessionList = new List<ICompositeSessionControllerViewModel>();
			sessionsLock = new object();

			ColumnContextMenuItemViewModels = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();
			Columns = new DeferredNotificationObservableCollection<ParameterBrowserColumnDefinition>();
			ParameterGroupViewModels = new DeferrableObservableCollection<IParameterGroupViewModel>();
			Parameters = new DeferredNotificationObservableCollection<ParameterSetViewModel>();

			SelectedParameters = new List<ParameterSetViewModel>();

			this.shutdownProcessRegistry = shutdownProcessRegistry;
			// SaveLayout runs when the shutdown process fires. The same key is unregistered on
			// dispose, so a disposed instance writes no layout.
			this.shutdownProcessRegistry.Register(InstanceIdentifier, SaveLayout);

			// Events are subscribed before anything raises them. Defaults are registered before
			// InitialiseLayout reads the layout settings. Columns are built before the context
			// menu, because the menu is built from Columns and hiddenColumns.
			SubscribeToEvents();
			SetDefaultValues();
			SetInitialValues();
			InitialiseColumns();
			BuildColumnContextMenuFromColumns();
			InitialiseLayout();

			// Runs after subscription so the Refreshed event reaches
			// OnParameterBrowserControllerRefreshed. That handler only attaches the container and
			// defers the full rebuild until the window is visible.
			this.parameterBrowserController.Refresh();

			RefreshSelectedParameterPresenter();
		}

		public ICommand AddParametersCommand { get; }

		/// <summary>
		/// Evaluated on every read. OnActiveDisplayChanged raises its change notification, because
		/// the answer depends on the active display.
		/// </summary>
		public bool CanAddParameters
		{
			get { return parameterBrowserController.CanAddParameters(); }
		}

		public ICommand ClearFilterTextCommand { get; }

		public ICommand ClearGlobalPropertyCommand { get; }

		public ICommand DownKeyCommand { get; }

		public ICommand EnterKeyCommand { get; }

		public ICommand EscapeKeyCommand { get; }

		public string FilterText
		{
			get { return filterText; }
			set
			{
				if (SetProperty(ref filterText, value))
				{
					OnFilterTextChanged();
				}
			}
		}

		public bool HasKeyboardFocus
		{
			get { return hasKeyboardFocus; }
			set
			{
				if (SetProperty(ref hasKeyboardFocus, value))
				{
					OnHasKeyboardFocusChanged();
				}
			}
		}

		public double Height
		{
			get { return height; }
			set { SetProperty(ref height, value); }
		}

		public Guid InstanceIdentifier { get; }

		public bool IsCompareSet
		{
			// True with two or more sessions. Because it is computed, RefreshSessionDependents
			// raises its notification by hand after refilling sessionList.
			get { return sessionList.Count > 1; }
		}

		public bool IsParameterBrowserVisible
		{
			get { return isParameterBrowserVisible; }
			set
			{
				// The return of SetProperty is ignored, so setting true again while a refresh is
				// owed still triggers it. The flag ensures a refresh postponed while hidden runs
				// once, when the window becomes visible.
				SetProperty(ref isParameterBrowserVisible, value);
				if (isParameterBrowserVisible && needsParameterBrowserControllerRefresh)
				{
					RefreshParameterBrowser();
				}
			}
		}

		public double Left
		{
			get { return left; }
			set { SetProperty(ref left, value); }
		}

		public bool ParameterGridHasFocus
		{
			get { return parameterGridHasFocus; }
			set { SetProperty(ref parameterGridHasFocus, value); }
		}

		public GridLength ParameterGroupColumnWidth
		{
			get { return parameterGroupColumnWidth; }
			set { SetProperty(ref parameterGroupColumnWidth, value); }
		}

		public GridLength ParameterListColumnWidth
		{
			get { return parameterListColumnWidth; }
			set { SetProperty(ref parameterListColumnWidth, value); }
		}

		public bool SearchBoxHasFocus
		{
			get { return searchBoxHasFocus; }
			set { SetProperty(ref searchBoxHasFocus, value); }
		}

		public bool SearchDisabled
		{
			get { return searchDisabled; }
			set { SetProperty(ref searchDisabled, value); }
		}

		public ParameterSetViewModel SelectedParameter
		{
			get { return selectedParameter; }
			set { SetProperty(ref selectedParameter, value); }
		}

		public string SelectedParameterColumnTitle
		{
			get
			{
				// Computed on each read, so every event that can change the presenter, the active
				// display or an open dialog raises its notification explicitly.
				if (SelectedParameterPresenter == null || activeDisplayManager.IsDialogOpenOnActiveDisplay)
				{
					return string.Empty;
				}

				return activeDisplayManager.GetActiveDisplayTitle();
			}
		}

		public GridLength SelectedParameterColumnWidth
		{
			get { return selectedParameterColumnWidth; }
			set { SetProperty(ref selectedParameterColumnWidth, value); }
		}

		public IParameterGroupViewModel SelectedParameterGroupViewModel
		{
			get { return selectedParameterGroupViewModel; }
			set
			{
				if (SetProperty(ref selectedParameterGroupViewModel, value))
				{
					OnSelectedParameterGroupChanged();
				}
			}
		}

		public ISelectedParameterPresenterView SelectedParameterPresenter
		{
			get { return selectedParameterPresenter; }
			set
			{
				if (SetProperty(ref selectedParameterPresenter, value))
				{
					// The column title depends on whether a presenter exists, so its binding is
					// refreshed whenever the presenter changes.
					OnPropertyChanged("SelectedParameterColumnTitle");
				}
			}
		}

		public IList<ParameterSetViewModel> SelectedParameters
		{
			get { return selectedParameters; }
			set { SetProperty(ref selectedParameters, value); }
		}

		public bool ShowExpanderColumn
		{
			get { return showExpanderColumn; }
			set { SetProperty(ref showExpanderColumn, value); }
		}

		public bool ShowFunctions
		{
			get { return showFunctions; }
			set
			{
				if (SetProperty(ref showFunctions, value))
				{
					OnShowFunctionsChanged();
				}
			}
		}

		public ICommand ShowParameterPropertiesWindowCommand { get; private set; }

		public bool ShowSlowRowParameters
		{
			get { return showSlowRowParameters; }
			set
			{
				if (SetProperty(ref showSlowRowParameters, value))
				{
					OnShowSlowRowParametersChanged();
				}
			}
		}

		public bool ShowVirtualParameters
		{
			get { return showVirtualParameters; }
			set
			{
				if (SetProperty(ref showVirtualParameters, value))
				{
					OnShowVirtualParametersChanged();
				}
			}
		}

		public string Title
		{
			get { return Resources.Title; }
		}

		public DelegateCommand<string> ToggleColumnVisibility { get; }

		public double Top
		{
			get { return top; }
			set { SetProperty(ref top, value); }
		}

		public ICommand UpKeyCommand { get; }

		public double Width
		{
			get { return width; }
			set { SetProperty(ref width, value); }
		}

		public WindowState WindowState
		{
			get { return windowState; }
			set { SetProperty(ref windowState, value); }
		}

		/// <summary>
		/// Reverses the constructor's wiring. It unhooks the controller and display events,
		/// disposes the controller this view model holds, ends the signal-bus subscription that
		/// UnsubscribeFromEvents does not cover, and drops the shutdown callback.
		/// </summary>
		protected override void OnDisposeManagedResources()
		{
			UnsubscribeFromEvents();
			parameterBrowserController.Dispose();
			parameterPropertyChangedSubscription?.Dispose();

			shutdownProcessRegistry.Unregister(InstanceIdentifier);
		}

		private void AddSelectedParametersToActiveDisplay()
		{
			// Returns without touching focus when nothing is selected. After a successful add,
			// both focus flags are raised so typing can continue in the search box.
			if (SelectedParameters.Count == 0)
			{
				return;
			}

			parameterBrowserController.AddParameters(SelectedParameters.Select(vm => vm.Model));

			ParameterGridHasFocus = true;
			SearchBoxHasFocus = true;
		}

		/// <summary>
		/// Copies each workbook property onto the view model's public writable property with the
		/// same name. Names with no matching or settable property are skipped silently. "Color" is
		/// handled apart because the stored text must go through AtlasColor, and an empty value
		/// means the default color.
		/// </summary>
		private void ApplyModelProperties(ParameterSetViewModel viewModel, ParameterModel model)
		{
			// Re-construct the properties of the view model based on the parameter model.
			foreach (var property in model.Properties)
			{
				if (property.PropertyName.Equals("Color", StringComparison.Ordinal))
				{
					var color = property.CurrentValue;
					viewModel.Color = string.IsNullOrEmpty(color)
						? AtlasColor.Default.ToMediaColor()
						: new AtlasColor(color).ToMediaColor();
				}
				else
				{
					var viewModelProperty = viewModel.GetType().GetProperty(property.PropertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
					if (viewModelProperty != null && viewModelProperty.CanWrite)
					{
						try
						{
							// Example: an enum-typed property stored as "Bogus". The enum parse
							// fails, so the string is passed unchanged, SetValue throws
							// ArgumentException, and the catch resets the property to the enum's
							// zero value.
							var value = ConvertIfValueIsEnumType(property.CurrentValueByType, viewModelProperty.PropertyType);
							viewModelProperty.SetValue(viewModel, value, null);
						}
						catch (ArgumentException e)
						{
							logger.Information($"Parameter {model.Identifier ?? string.Empty} has value {property.CurrentValue ?? string.Empty} for property {property.PropertyName}, which cannot be resolved. Resetting to default.", e);
							// Value types get their zero default (0 for a double, false for a
							// bool) and reference types get null. The model is updated without
							// notification so it matches the view model without raising another
							// change.
							var defaultValue = viewModelProperty.PropertyType.IsValueType ? Activator.CreateInstance(viewModelProperty.PropertyType) : null;
							viewModelProperty.SetValue(viewModel, defaultValue, null);
							model.SetValueWithoutNotify(viewModelProperty.Name, defaultValue);
						}
					}
				}
			}
		}

		private void AssignCompositeSessionContainerController(ICompositeSessionContainerController newCompositeSessionContainerController)
		{
			// Detaching from the old container before attaching to the new one keeps
			// HandleCompositeSessionOrderChanged wired to at most one container. Null detaches
			// without attaching anything.
			if (currentCompositeSessionContainerController != null)
			{
				UnsubscribeFromCompositeSessionContainerControllerEvents(currentCompositeSessionContainerController);
			}

			currentCompositeSessionContainerController = newCompositeSessionContainerController;

			if (currentCompositeSessionContainerController != null)
			{
				SubscribeToCompositeSessionContainerControllerEvents(currentCompositeSessionContainerController);
			}
		}

		private void AssignParameters(IEnumerable<ParameterSetViewModel> parameters)
		{
			// Entries whose identifier is exactly "TDiff:Internal" are never shown. The comparison
			// is ordinal, so other casings pass through.
			var parameterList = parameters
				.Where(parameter => parameter.Model.Identifier != "TDiff:Internal")
				.ToList();
			Parameters.ClearAndAddRange(parameterList);
		}

		private void BuildColumnContextMenuFromColumns()
		{
			var items = new List<IContextMenuItemViewModel>();
			// Builds one checkable item per column, visible or hidden, checked only when the
			// column is in Columns. The header is both the item's label and the command parameter,
			// so headers must be unique. Sorting by Index keeps the menu order fixed whatever is
			// hidden.
			foreach (var column in Columns.Union(hiddenColumns))
			{
				var item = contextMenuManager.CreateMenuItem(column.Header, true, ToggleColumnVisibility, column.Header);
				item.IsChecked = Columns.Contains(column);
				item.Index = column.Index;
				items.Add(item);
			}

			ColumnContextMenuItemViewModels.ClearAndAddRange(items.OrderBy(s => s.Index));
		}

		/// <summary>
		/// Enabled when at least one selected set's first parameter has a global value for the
		/// named property. Other parameters in each set are not checked, and an empty selection
		/// gives false.
		/// </summary>
		private bool CanExecuteClearGlobalProperty(object commandParameter)
		{
			var propertyName = commandParameter as string;
			if (string.IsNullOrEmpty(propertyName))
			{
				return false;
			}

			foreach (var parameterSetModel in SelectedParameters.Select(s => s.Model))
			{
				var parameter = parameterSetModel.Parameters.FirstOrDefault();
				if (parameter != null && parameterPropertyService.HasGlobalValue(parameter.Identifier, propertyName))
				{
					return true;
				}
			}

			return false;
		}

		private ParameterSetViewModel CreateParameterSetViewModel(IParameterSet parameterSet)
		{
			// The callback hands out a copy of sessionList taken under the lock, so callers can
			// enumerate it while the live list is cleared and refilled.
			var result = new ParameterSetViewModel(parameterSet, () =>
			{
				lock (sessionsLock)
				{
					return sessionList.ToList();
				}
			});

			// The workbook entry is matched on MappedIdentifier. With no workbook or no match, the
			// view model keeps the values from the parameter set alone.
			var model = workbookService.CurrentWorkbook?.Parameters.FirstOrDefault(s => s.MappedIdentifier == parameterSet.Identifier);
			if (model != null)
			{
				ApplyModelProperties(result, model);
			}

			return result;
		}

		private IEnumerable<CompositeSessionControllerViewModel> CreateSessionList(ICompositeSessionContainerController compositeSessionContainerController)
		{
			// ToList materialises the view models once, so sessionList holds fixed instances
			// rather than a query that would build new ones on each enumeration.
			return compositeSessionContainerController.CompositeSessions
				.Select(compositeSessionController => new CompositeSessionControllerViewModel(compositeSessionController))
				.ToList();
		}

		private void ExecuteClearFilterTextCommand()
		{
			FilterText = string.Empty;
		}

		private void ExecuteClearGlobalProperty(object parameter)
		{
			// Clears the global value for every selected parameter set, whether or not it has one.
			// CanExecuteClearGlobalProperty only decides whether the command is enabled.
			var propertyName = parameter as string;
			if (string.IsNullOrEmpty(propertyName))
			{
				return;
			}

			var parameterIdentifiers = SelectedParameters.Select(s => s.Model.Identifier);
			foreach (var parameterIdentifier in parameterIdentifiers)
			{
				parameterPropertyService.ClearGlobalValue(parameterIdentifier, propertyName);
			}
		}

		private void ExecuteDownKeyCommand()
		{
			// The index is the count of items before the selection. If the selection is no longer
			// in Parameters, the count equals Parameters.Count and the bounds check below returns.
			// Example: with three items and the third selected, currentIndex is 2 and nextIndex is
			// 3, so the selection stays put.
			var currentIndex = SelectedParameter == null ? 0 : Parameters.TakeWhile(x => x != SelectedParameter).Count();

			// With no selection the first item is chosen, if the list has one.
			var nextIndex = SelectedParameter == null ? 0 : currentIndex + 1;

			if (nextIndex >= Parameters.Count)
			{
				return;
			}

			SelectedParameter = Parameters.ElementAtOrDefault(nextIndex);
		}

		private void ExecuteEnterKeyCommand()
		{
			AddSelectedParametersToActiveDisplay();
		}

		private void ExecuteEscapeKeyCommand(IWindow window)
		{
			FilterText = string.Empty;
			// Clearing the text first also pushes an empty filter to the controller through
			// OnFilterTextChanged before the window closes.
			window.Close();
		}

		private void ExecuteShowParameterPropertiesWindow()
		{
			// Flattens every parameter of every selected set into one list, so a multi-selection
			// opens a single properties view for all of them.
			var otherParameters = SelectedParameters.SelectMany(parameterSetViewModel => parameterSetViewModel.Model.Parameters).ToList();

			parameterPropertiesController.ShowParameterProperties(otherParameters, PropertyLevel.Parameter, "DefaultParameterPropertiesView");
		}

		private void ExecuteUpKeyCommand()
		{
			// No selection gives 0, so the first item is chosen. With the first item selected,
			// next is -1 and nothing changes. If the selection has left the list, currentIndex
			// equals Count and the last item is chosen.
			var currentIndex = SelectedParameter == null ? 0 : Parameters.TakeWhile(x => x != SelectedParameter).Count();

			var next = SelectedParameter == null ? 0 : currentIndex - 1;

			if (next < 0)
			{
				return;
			}

			SelectedParameter = Parameters.ElementAtOrDefault(next);
		}

		private bool FilterParameterGroup(IParameterGroupViewModel parameterGroupViewModel)
		{
			// Children are visited first. The parent is visible when any child is visible, and
			// then returns early without checking the group's own parameters.
			var hasVisibleChild = false;
			if (parameterGroupViewModel.ParameterGroupViewModels != null && parameterGroupViewModel.ParameterGroupViewModels.Count > 0)
			{
				foreach (var childParameterGroupViewModel in parameterGroupViewModel.ParameterGroupViewModels)
				{
					hasVisibleChild |= FilterParameterGroup(childParameterGroupViewModel);
				}
			}

			if (hasVisibleChild)
			{
				parameterGroupViewModel.IsVisible = true;
				return true;
			}

			// Reached only for groups with no visible child. This dereferences the selected
			// container, which is why OnParameterBrowserControllerParametersRefreshed skips
			// filtering when there is none.
			var parameters = parameterBrowserController.SelectedCompositeSessionContainerController.GetParametersForGroup(parameterGroupViewModel.Identifier);

			// A group is visible when at least one of its parameters passes all three type
			// filters. Example: with ShowFunctions false, a group holding only functions counts 0
			// and is hidden. CanAddParameters is part of the test, so while it is false every
			// group without a visible child is hidden.
			parameterGroupViewModel.IsVisible = parameters.Count(parameterSet => parameterBrowserController.CanAddParameters() && (ShowSlowRowParameters || !parameterSet.IsSlowRow) && (ShowFunctions || !parameterSet.IsFunction) && (ShowVirtualParameters || !parameterSet.IsVirtual)) > 0;

			return parameterGroupViewModel.IsVisible;
		}

		private void FilterParameterGroups()
		{
			// Starts at the children of each top-level group, so the top-level groups' own
			// IsVisible values are not changed here.
			foreach (var parameterGroup in ParameterGroupViewModels.SelectMany(pg => pg.ParameterGroupViewModels))
			{
				FilterParameterGroup(parameterGroup);
			}
		}

		private IParameterGroupViewModel FindParameterGroupViewModel(string identifier)
		{
			// A linear scan of the dictionary. When no key matches, the default pair's Value is
			// null, which TryGetExistingParameterGroupViewModels treats as an unknown path.
			return existingFlattenedParameterGroupViewModels.FirstOrDefault(parameterGroup => parameterGroup.Key == identifier).Value;
		}

		private bool GetLayoutSetting(string settingName, out int value)
		{
			// Returns false when the setting cannot be read as an integer. Callers then leave the
			// current width unchanged.
			return configurationService.TryGetInt32Value(Resources.SettingsCategoryParameterBrowser, Resources.SettingsSubCategoryLayout, settingName, out value);
		}

		private string GetParameterPath(string path, string identifier)
		{
			// Example: ("", "A") gives "A", and ("A", "B") gives "A\B". These are the keys used in
			// existingFlattenedParameterGroupViewModels.
			if (path != string.Empty)
			{
				path = $"{path}\\{identifier}";
			}
			else
			{
				path = $"{identifier}";
			}
			return path;
		}

		private static object ConvertIfValueIsEnumType(object value, Type targetType)
		{
			// Unwraps Nullable<T>, so a nullable enum property converts like its enum. The value
			// goes through ToString, so both names and numeric strings parse. Non-enum targets,
			// null values and failed parses return the value unchanged.
			var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
			if (type.IsEnum && value != null)
			{
				if (Enum.TryParse(type, value.ToString(), out object convValue))
				{
					return convValue;
				}
			}

			return value;
		}

		private void HandleCompositeSessionOrderChanged(object sender, EventArgs e)
		{
			// The session list is refilled under the lock so ParameterSetViewModel callbacks never
			// copy a half-built list.
			lock (sessionsLock)
			{
				sessionList.Clear();
				sessionList.AddRange(CreateSessionList(currentCompositeSessionContainerController));

				// During a rebuild, Parameters is about to be replaced. Only the session list is
				// refreshed, and the new view models read it through their callback.
				if (isRebuilding)
				{
					return;
				}

				// Enumerates a snapshot so changes to the bound collection cannot break the loop.
				// Null entries are skipped.
				var parameters = Parameters.ToList();

				parameters.ForEach(p =>
				{
					if (p != null)
					{
						p.RebuildSessionViewModels();
					}
				});
			}
		}

		private void HandleParameterPropertyChanged(ParameterPropertyChanged parameterPropertyChanged)
		{
			// Signals for parameters not in the current list are ignored.
			var parameterSetViewModel = Parameters.FirstOrDefault(s => s.Model.Identifier == parameterPropertyChanged.Data.Identifier);
			if (parameterSetViewModel == null)
			{
				return;
			}

			// Refreshes from the controller's current data first, then clears the changed flag,
			// then reapplies workbook properties. Because of this order, workbook values override
			// the refreshed data.
			var updated = parameterBrowserController.FilteredParameters.FirstOrDefault(s => s.Identifier == parameterPropertyChanged.Data.Identifier);
			if (updated != null)
			{
				parameterSetViewModel.InitializeFrom(updated);
			}

			parameterSetViewModel.ResetIsPropertyChanged();

			var model = workbookService.CurrentWorkbook?.Parameters.FirstOrDefault(s => s.MappedIdentifier == parameterPropertyChanged.Data.Identifier);
			if (model == null)
			{
				return;
			}

			ApplyModelProperties(parameterSetViewModel, model);
		}

		private void InitialiseColumns()
		{
			// Defines eleven columns. The first five are visible by default and the rest start
			// hidden unless saved settings say otherwise. Index and Width here are defaults that
			// LoadColumnConfiguration may replace.
			var allColumns = new List<ParameterBrowserColumnDefinition>
			{
				new ParameterBrowserColumnDefinition
				{
					Header = "Changed From Default",
					Index = 0,
					Width = SmallColumnDefaultWidth,
					IsVisible = true
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Expand Details",
					Index = 1,
					Width = SmallColumnDefaultWidth,
					IsVisible = true
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Name",
					Index = 2,
					Width = NameColumnDefaultWidth,
					IsVisible = true
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Description",
					Index = 3,
					Width = DescriptionColumnDefaultWidth,
					IsVisible = true
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Units",
					Index = 4,
					Width = UnitsColumnDefaultWidth,
					IsVisible = true
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Color",
					Index = 5,
					Width = StandardColumnDefaultWidth
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Display Min",
					Index = 6,
					Width = StandardColumnDefaultWidth
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Display Max",
					Index = 7,
					Width = StandardColumnDefaultWidth
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Format String",
					Index = 8,
					Width = StandardColumnDefaultWidth
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Filter Type",
					Index = 9,
					Width = StandardColumnDefaultWidth
				},
				new ParameterBrowserColumnDefinition
				{
					Header = "Filter Frequency",
					Index = 10,
					Width = StandardColumnDefaultWidth
				}
			};

			// Saved settings are applied before the split, so the saved visibility decides whether
			// each column lands in Columns or hiddenColumns, and the saved index decides its
			// order.
			LoadColumnConfiguration(allColumns);

			Columns.ClearAndAddRange(allColumns.Where(s => s.IsVisible).OrderBy(s => s.Index));
			hiddenColumns.AddRange(allColumns.Where(s => !s.IsVisible).OrderBy(s => s.Index));
		}

		private void InitialiseLayout()
		{
			// The window is registered before its layout is loaded, and SaveLayout later writes
			// through the same serializer.
			windowLayoutSerializer.RegisterWindow(this, Resources.SettingsCategoryParameterBrowser);
			windowLayoutSerializer.LoadLayout(this);

			int setting;

			if (GetLayoutSetting(Resources.SettingParameterGroupColumnWidth, out setting))
			{
				// Stored integers become star units, so only their ratios matter. With the
				// registered defaults 200, 400 and 200, the three panes split 1:2:1.
				ParameterGroupColumnWidth = new GridLength(setting, GridUnitType.Star);
			}
			if (GetLayoutSetting(Resources.SettingParameterListColumnWidth, out setting))
			{
				ParameterListColumnWidth = new GridLength(setting, GridUnitType.Star);
			}
			if (GetLayoutSetting(Resources.SettingSelectedParameterColumnWidth, out setting))
			{
				SelectedParameterColumnWidth = new GridLength(setting, GridUnitType.Star);
			}
		}

		private void LoadColumnConfiguration(IEnumerable<ParameterBrowserColumnDefinition> columns)
		{
			// Settings are looked up per column by header. Index, width and visibility are applied
			// independently, and a value that fails to parse is logged while the default is kept.
			// A column with no saved settings is left unchanged.
			IDictionary<string, string> columnSettings = null;
			foreach (var column in columns)
			{
				if (configurationService.TryGetInstanceSettings(Resources.SettingsCategoryParameterBrowser, Resources.SettingsSubCategoryLayout, Resources.SettingColumnDetails, column.Header, out columnSettings))
				{
					string displayIndex;
					if (columnSettings.TryGetValue(Resources.SettingDisplayIndex, out displayIndex))
					{
						int index;
						if (int.TryParse(displayIndex, out index))
						{
							column.Index = index;
						}
						else
						{
							logger.Error("Parameter Browser: Failed to parse index of column '{0}' to '{1}' as it is not a valid integer.", column.Header, displayIndex);
						}
					}

					string columnWidth;
					if (columnSettings.TryGetValue(Resources.SettingColumnWidth, out columnWidth))
					{
						double width;
						// The width is parsed with the invariant culture, matching how SaveLayout
						// writes it.
						if (double.TryParse(columnWidth, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out width))
						{
							column.Width = width;
						}
						else
						{
							logger.Error("Parameter Browser: Failed to parse width of column '{0}' to '{1}' as it is not a valid double.", column.Header, columnWidth);
						}
					}

					string isVisible;
					if (columnSettings.TryGetValue(Resources.SettingIsVisible, out isVisible))
					{
						bool visible;
						// bool.TryParse accepts "True" and "False" in any case, which is the form
						// bool.ToString produces in SaveLayout.
						if (bool.TryParse(isVisible, out visible))
						{
							column.IsVisible = visible;
						}
						else
						{
							logger.Error("Parameter Browser: Failed to parse visibility of column '{0}' to '{1}' as it is not a valid boolean.", column.Header, isVisible);
						}
					}
				}
			}
		}

		private void OnActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
		{
			OnPropertyChanged("SelectedParameterColumnTitle");
			OnPropertyChanged("CanAddParameters");
		}

		private void OnActiveDisplayRemoved(object sender, EventArgs e)
		{
			// The notification is raised before the presenter is cleared, and the presenter setter
			// raises it again once the presenter is null.
			OnPropertyChanged("SelectedParameterColumnTitle");
			SelectedParameterPresenter = null;
		}

		private void OnActivePageChanged(object sender, ScopeIdentityEventArgs e)
		{
			// The presenter is kept only when the active display belongs to the newly active page,
			// that is, when its parent identity equals the page's identity. Otherwise the column
			// is emptied.
			var scopeIdentity = activeDisplayManager.GetActiveDisplayScopeIdentity();

			if (scopeIdentity == null || scopeIdentity.ParentIdentity != e.ScopeIdentity.Identity)
			{
				SelectedParameterPresenter = null;
			}
			else
			{
				RefreshSelectedParameterPresenter();
			}

			OnPropertyChanged("SelectedParameterColumnTitle");
		}

		private void OnControllerFilteredParametersChanged(object sender, EventArgs eventArgs)
		{
			// The check and set happen together under the lock, so only one caller starts a
			// rebuild. isRebuilding stays true until the dispatcher has swapped the collection,
			// not merely until the list is built.
			lock (isRebuildingLock)
			{
				if (isRebuilding)
				{
					rebuildPending = true;
					return;
				}

				isRebuilding = true;
			}

			// Built off the dispatcher from the controller's current list; only the collection
			// swap below is marshalled to the UI thread. Events that arrive while a rebuild is
			// pending are remembered, and one further rebuild runs once the pending one completes.
			var parameters = parameterBrowserController.FilteredParameters.Select(x => CreateParameterSetViewModel(x)).ToList();

			Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
			{
				AssignParameters(parameters);

				// Every rebuild moves the selection to the first item, or to null when the list is
				// empty.
				SelectedParameter = Parameters.FirstOrDefault();

				bool rebuildAgain;
				lock (isRebuildingLock)
				{
					isRebuilding = false;
					rebuildAgain = rebuildPending;
					rebuildPending = false;
				}

				if (rebuildAgain)
				{
					// Re-enters the guard from the dispatcher and reads the controller's latest
					// FilteredParameters, so several merged events produce a single rebuild.
					OnControllerFilteredParametersChanged(this, EventArgs.Empty);
				}
			});
		}

		private void OnControllerSelectedCompositeSessionContainerControllerChanged(object sender, EventArgs eventArgs)
		{
			logger.Trace("Refreshing Parameter Browser due to composite session container changed");
			// Also clears the selection, because RefreshSessionDependents resets SelectedParameter
			// and SelectedParameters.
			RefreshSessionDependents();
		}

		private void OnDialogOpenOnActiveDisplayChanged(object sender, OverlayOnActiveDisplayChangedEventArgs e)
		{
			OnPropertyChanged("SelectedParameterColumnTitle");
		}

		private void OnFilterTextChanged()
		{
			// Text filtering is left to the controller. AssignParameters removes only the one
			// fixed identifier.
			parameterBrowserController.FilterText = FilterText;
		}

		private void OnHasKeyboardFocusChanged()
		{
			// Search stays disabled whenever the window lacks keyboard focus. Gaining focus
			// requests focus for both the grid and the search box.
			SearchDisabled = !HasKeyboardFocus;

			if (HasKeyboardFocus)
			{
				ParameterGridHasFocus = true;
				SearchBoxHasFocus = true;
			}
		}

		private void OnParameterBrowserControllerParameterGroupsSynchronised(object sender, EventArgs eventArgs)
		{
			// Groups are merged incrementally here without clearing, so existing group view models
			// and their selection survive. The parameters are then refreshed.
			SynchroniseParameterGroups(parameterBrowserController.ParameterGroups);
			RefreshParameters();
		}

		private void OnParameterBrowserControllerParametersRefreshed(object sender, EventArgs eventArgs)
		{
			// Filtering needs a selected container, so it is skipped when there is none.
			if (parameterBrowserController.SelectedCompositeSessionContainerController == null)
			{
				return;
			}

			Scheduler.Schedule(schedulerProvider.Dispatcher, FilterParameterGroups);
		}

		private void OnParameterBrowserControllerRefreshed(object sender, ParameterBrowserRefreshEventArgs args)
		{
			Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
			{
				// The container is swapped even while hidden, so session-order events follow the
				// new container at once. Only the full rebuild is postponed.
				AssignCompositeSessionContainerController(args.CompositeSessionContainerController);

				if (!IsParameterBrowserVisible)
				{
					needsParameterBrowserControllerRefresh = true;
					return;
				}

				RefreshParameterBrowser();
			});
		}

		private void OnParameterTypeFilterChanged(object sender, EventArgs eventArgs)
		{
			// Each setter reacts only when the value differs from the view model's. When it
			// differs, the handler writes the value back to the controller and notifies the
			// sessions.
			ShowFunctions = parameterBrowserController.ShowFunctions;
			ShowSlowRowParameters = parameterBrowserController.ShowSlowRowParameters;
			ShowVirtualParameters = parameterBrowserController.ShowVirtualParameters;
		}

		private void OnSelectedParameterGroupChanged()
		{
			if (SelectedParameterGroupViewModel != null)
			{
				// A null selection is not forwarded, so the controller keeps its previous group.
				parameterBrowserController.SelectedParameterGroup = SelectedParameterGroupViewModel.ParameterGroup;
			}
		}

		private void OnSelectedParameterPresenterInstanceChanged(object sender, EventArgs eventArgs)
		{
			RefreshSelectedParameterPresenter();
		}

		private void OnShowFunctionsChanged()
		{
			// The same pattern serves all three type filters: push the value to the controller,
			// return focus to the search box, and tell each composite session of the current
			// container.
			parameterBrowserController.ShowFunctions = ShowFunctions;
			SearchBoxHasFocus = true;

			if (currentCompositeSessionContainerController != null)
			{
				foreach (var compositeSessionController in currentCompositeSessionContainerController.CompositeSessions)
				{
					compositeSessionController.NotifyShowFunctionsChanged(ShowFunctions);
				}
			}
		}

		private void OnShowSlowRowParametersChanged()
		{
			parameterBrowserController.ShowSlowRowParameters = ShowSlowRowParameters;
			SearchBoxHasFocus = true;

			if (currentCompositeSessionContainerController != null)
			{
				foreach (var compositeSessionController in currentCompositeSessionContainerController.CompositeSessions)
				{
					compositeSessionController.NotifyShowSlowRowParametersChanged(ShowSlowRowParameters);
				}
			}
		}

		private void OnShowVirtualParametersChanged()
		{
			parameterBrowserController.ShowVirtualParameters = ShowVirtualParameters;
			SearchBoxHasFocus = true;

			if (currentCompositeSessionContainerController != null)
			{
				foreach (var compositeSessionController in currentCompositeSessionContainerController.CompositeSessions)
				{
					compositeSessionController.NotifyShowVirtualParametersChanged(ShowVirtualParameters);
				}
			}
		}

		private void RefreshParameterBrowser()
		{
			// The flag is cleared first so visibility changes during this refresh do not start
			// another. The tree and the path map are cleared together. Otherwise the map would
			// point at removed view models, and Add would fail on duplicate paths.
			needsParameterBrowserControllerRefresh = false;

			RefreshSessionDependents();
			ParameterGroupViewModels.Clear();
			existingFlattenedParameterGroupViewModels.Clear();
			SynchroniseParameterGroups(parameterBrowserController.ParameterGroups);
			RefreshParameters();
		}

		private void RefreshParameters()
		{
			parameterBrowserController.RefreshParameters();
		}

		private void RefreshSelectedParameterPresenter()
		{
			SelectedParameterPresenter = parameterBrowserController.SelectedParameterPresenterInstance?.View;
		}

		private void RefreshSessionDependents()
		{
			// The expander column shows only for compare sets. Only parameter view models whose
			// parameters are already loaded rebuild their session view models.
			lock (sessionsLock)
			{
				sessionList.Clear();
				if (currentCompositeSessionContainerController != null)
				{
					sessionList.AddRange(CreateSessionList(currentCompositeSessionContainerController));
					OnPropertyChanged("IsCompareSet");

					ShowExpanderColumn = sessionList.Count > 1;

					foreach (var parameterSetViewModel in Parameters.Where(s => s.AreParametersLoaded))
					{
						parameterSetViewModel.RebuildSessionViewModels();
					}
				}
				else
				{
					ShowExpanderColumn = false;
				}
			}

			// The selection is reset after the lock is released. SelectedParameters is cleared in
			// place, so bindings keep the same list instance.
			SelectedParameter = null;
			SelectedParameters.Clear();
		}

		private void RegisterDefaultLayoutSetting(string setting, int value)
		{
			configurationService.RegisterDefaultValue(Resources.SettingsCategoryParameterBrowser, Resources.SettingsSubCategoryLayout, setting, value, false);
		}

		private void SaveLayout()
		{
			windowLayoutSerializer.SaveLayout(this);

			// Convert.ToInt32 rounds to the nearest integer with ties to even, e.g. 2.5 becomes 2
			// and 3.5 becomes 4, so fractional star widths lose precision.
			WriteLayoutSetting(Resources.SettingParameterGroupColumnWidth, Convert.ToInt32(ParameterGroupColumnWidth.Value));
			WriteLayoutSetting(Resources.SettingParameterListColumnWidth, Convert.ToInt32(ParameterListColumnWidth.Value));
			WriteLayoutSetting(Resources.SettingSelectedParameterColumnWidth, Convert.ToInt32(SelectedParameterColumnWidth.Value));

			// Hidden columns are saved too, so their index, width and hidden state survive a
			// restart.
			foreach (var column in Columns.Union(hiddenColumns))
			{
				WriteColumnDetailSetting(Resources.SettingDisplayIndex, column.Header, column.Index.ToString());
				WriteColumnDetailSetting(Resources.SettingColumnWidth, column.Header, column.Width.ToString());
				WriteColumnDetailSetting(Resources.SettingIsVisible, column.Header, column.IsVisible.ToString());
			}
		}

		private void SetDefaultValues()
		{
			RegisterDefaultLayoutSetting(Resources.SettingHeight, 600);
			RegisterDefaultLayoutSetting(Resources.SettingWidth, 800);

			RegisterDefaultLayoutSetting(Resources.SettingParameterGroupColumnWidth, 200);
			RegisterDefaultLayoutSetting(Resources.SettingParameterListColumnWidth, 400);
			RegisterDefaultLayoutSetting(Resources.SettingSelectedParameterColumnWidth, 200);
		}

		private void SetInitialValues()
		{
			// FilterText is null on first construction. Assigning empty text through the setter
			// also pushes it to the controller.
			if (FilterText == null)
			{
				FilterText = string.Empty;
			}

			// Search starts disabled until the window receives keyboard focus.
			SearchDisabled = true;

			// At this point no container is attached, so the change handlers update the controller
			// but have no sessions to notify.
			ShowFunctions = parameterBrowserController.ShowFunctions;
			ShowSlowRowParameters = parameterBrowserController.ShowSlowRowParameters;
			ShowVirtualParameters = parameterBrowserController.ShowVirtualParameters;

			// With no container yet, this leaves sessionList empty and hides the expander column.
			RefreshSessionDependents();

			SearchBoxHasFocus = true;
		}

		private void SubscribeToCompositeSessionContainerControllerEvents(ICompositeSessionContainerController compositeSessionContainerController)
		{
			compositeSessionContainerController.CompositeSessionOrderChanged += HandleCompositeSessionOrderChanged;
		}

		private void SubscribeToEvents()
		{
			activeDisplayManager.ActivePageChanged += OnActivePageChanged;
			activeDisplayManager.ActiveDisplayChanged += OnActiveDisplayChanged;
			activeDisplayManager.DialogOpenOnActiveDisplayChanged += OnDialogOpenOnActiveDisplayChanged;
			activeDisplayManager.ActiveDisplayRemoved += OnActiveDisplayRemoved;

			parameterBrowserController.SelectedParameterPresenterInstanceChanged += OnSelectedParameterPresenterInstanceChanged;
			parameterBrowserController.Refreshed += OnParameterBrowserControllerRefreshed;
			parameterBrowserController.ParameterGroupsSynchronised += OnParameterBrowserControllerParameterGroupsSynchronised;
			parameterBrowserController.FilteredParametersChanged += OnControllerFilteredParametersChanged;
			parameterBrowserController.SelectedCompositeSessionContainerControllerChanged += OnControllerSelectedCompositeSessionContainerControllerChanged;
			parameterBrowserController.ParameterTypeFilterChanged += OnParameterTypeFilterChanged;
			parameterBrowserController.ParametersRefreshed += OnParameterBrowserControllerParametersRefreshed;

			// The subscription is kept as a disposable and ended in OnDisposeManagedResources, not
			// in UnsubscribeFromEvents.
			parameterPropertyChangedSubscription = signalBus.Subscribe<ParameterPropertyChanged>(HandleParameterPropertyChanged);
		}

		private void SynchroniseParameterGroups(IEnumerable<IParameterGroup> latestParameterGroups, string parameterPath = "")
		{
			// Recursively merges groups into the existing tree, adding only identifiers missing
			// from the target collection and never removing any. Example: for A containing B, the
			// top level adds A and maps "A". The recursive call with path "A" finds that entry and
			// adds B under it as "A\B". If a parent path cannot be found, the whole subtree is
			// skipped.
			if (latestParameterGroups == null)
			{
				return;
			}

			ObservableCollection<IParameterGroupViewModel> existingParameterGroupViewModels;
			if (!TryGetExistingParameterGroupViewModels(parameterPath, out existingParameterGroupViewModels))
			{
				return;
			}

			foreach (var latestParameterGroup in latestParameterGroups)
			{
				// The membership check and both additions happen under one lock, so the collection
				// and the path map change together.
				lock (existingParameterGroupViewModelsLock)
				{
					if (existingParameterGroupViewModels.All(x => x.Identifier != latestParameterGroup.Identifier))
					{
						var parameterGroupViewModel = new ParameterGroupViewModel(latestParameterGroup);
						existingParameterGroupViewModels.Add(parameterGroupViewModel);

						try
						{
							existingFlattenedParameterGroupViewModels.Add(GetParameterPath(parameterPath, parameterGroupViewModel.Identifier), parameterGroupViewModel);
						}
						catch (ArgumentException ex)
						{
							// On a duplicate path the view model stays in the tree but is not
							// mapped. Its children therefore cannot be found by later calls.
							var msg = "Parameter group " + parameterGroupViewModel.Identifier + " already added ";
							logger.Error(msg, ex);
						}
					}
				}

				if (latestParameterGroup.ParameterGroups.Any())
				{
					// Recursion happens even for groups that already existed, so new subgroups
					// under old groups are still added.
					SynchroniseParameterGroups(latestParameterGroup.ParameterGroups, GetParameterPath(parameterPath, latestParameterGroup.Identifier));
				}
			}
		}

		private void ToggleColumnVisibilityExecuted(string header)
		{
			// The item's IsChecked is read as the requested state: checked means show the column,
			// unchecked means hide it.
			var contextMenuItem = ColumnContextMenuItemViewModels.FirstOrDefault(s => s.Name == header);
			if (contextMenuItem == null)
			{
				return;
			}

			// Obvious edge case to handle, where someone has only one column and tries to make it not visible.
			if (Columns.Count == 1 && Columns.First().Header == header)
			{
				return;
			}

			if (contextMenuItem.IsChecked)
			{
				var columnDefinition = hiddenColumns.FirstOrDefault(s => s.Header == header);
				if (columnDefinition != null)
				{
					columnDefinition.IsVisible = true;
					hiddenColumns.Remove(columnDefinition);
					// Inserted in Index order through the comparer, so a column shown again
					// returns to its saved position. Hidden columns are appended unsorted because
					// only the menu, which sorts by Index, lists them.
					Columns.AddSorted(columnDefinition, ParameterBrowserColumnDefinitionComparer.Instance);
				}
			}
			else
			{
				var columnDefinition = Columns.FirstOrDefault(s => s.Header == header);
				if (columnDefinition != null)
				{
					columnDefinition.IsVisible = false;
					Columns.Remove(columnDefinition);
					hiddenColumns.Add(columnDefinition);
				}
			}

			// Rebuilding the menu makes each item's check state match membership in Columns again.
			BuildColumnContextMenuFromColumns();
		}

		private bool TryGetExistingParameterGroupViewModels(string parameterPath, out ObservableCollection<IParameterGroupViewModel> existingParameterGroupViewModels)
		{
			// An empty path means the top level. Any other path must already be in the flattened
			// map, otherwise the method returns false and the caller skips that subtree.
			if (parameterPath == string.Empty)
			{
				existingParameterGroupViewModels = ParameterGroupViewModels;
				return true;
			}

			var parameterGroupViewModel = FindParameterGroupViewModel(parameterPath);
			if (parameterGroupViewModel != null)
			{
				existingParameterGroupViewModels = parameterGroupViewModel.ParameterGroupViewModels;
				return true;
			}

			existingParameterGroupViewModels = null;
			return false;
		}

		private void UnsubscribeFromCompositeSessionContainerControllerEvents(ICompositeSessionContainerController compositeSessionContainerController)
		{
			compositeSessionContainerController.CompositeSessionOrderChanged -= HandleCompositeSessionOrderChanged;
		}

		private void UnsubscribeFromEvents()
		{
			activeDisplayManager.ActivePageChanged -= OnActivePageChanged;
			activeDisplayManager.ActiveDisplayChanged -= OnActiveDisplayChanged;
			activeDisplayManager.ActiveDisplayRemoved -= OnActiveDisplayRemoved;
			activeDisplayManager.DialogOpenOnActiveDisplayChanged -= OnDialogOpenOnActiveDisplayChanged;

			parameterBrowserController.SelectedParameterPresenterInstanceChanged -= OnSelectedParameterPresenterInstanceChanged;
			parameterBrowserController.Refreshed -= OnParameterBrowserControllerRefreshed;
			parameterBrowserController.FilteredParametersChanged -= OnControllerFilteredParametersChanged;
			parameterBrowserController.SelectedCompositeSessionContainerControllerChanged -= OnControllerSelectedCompositeSessionContainerControllerChanged;
			parameterBrowserController.ParameterTypeFilterChanged -= OnParameterTypeFilterChanged;
			parameterBrowserController.ParametersRefreshed -= OnParameterBrowserControllerParametersRefreshed;
			parameterBrowserController.ParameterGroupsSynchronised -= OnParameterBrowserControllerParameterGroupsSynchronised;
		}

		private void WriteColumnDetailSetting(string settingName, string columnName, string value)
		{
			configurationService.WriteInstanceValue(Resources.SettingsCategoryParameterBrowser, Resources.SettingsSubCategoryLayout, Resources.SettingColumnDetails, columnName, settingName, value, true);
		}

		private void WriteLayoutSetting(string setting, int value)
		{
			configurationService.WriteValue(Resources.SettingsCategoryParameterBrowser, Resources.SettingsSubCategoryLayout, setting, value, false);
		}

		/// <summary>
		/// A singleton comparer used by AddSorted that orders column definitions by ascending
		/// Index. Example: Index 3 against 7 gives a negative result. A null on either side
		/// compares equal instead of throwing.
		/// </summary>
		private class ParameterBrowserColumnDefinitionComparer : IComparer<ParameterBrowserColumnDefinition>
		{
			public static ParameterBrowserColumnDefinitionComparer Instance { get; }

			static ParameterBrowserColumnDefinitionComparer()
			{
				Instance = new ParameterBrowserColumnDefinitionComparer();
			}

			private ParameterBrowserColumnDefinitionComparer()
			{
			}

			public int Compare(ParameterBrowserColumnDefinition x, ParameterBrowserColumnDefinition y)
			{
				if (x == null || y == null)
				{
					return 0;
				}

				return x.Index.CompareTo(y.Index);
			}
		}
	}
}
