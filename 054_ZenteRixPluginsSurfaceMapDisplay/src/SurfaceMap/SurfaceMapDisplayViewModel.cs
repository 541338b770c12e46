using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.SurfaceMapDisplay.Enums;
using ZenteRix.Plugins.SurfaceMapDisplay.Helpers;
using ZenteRix.Plugins.SurfaceMapDisplay.Interfaces;
using ZenteRix.Plugins.SurfaceMapDisplay.Properties;
using SELNEVO.Core;

using Resources = ZenteRix.Plugins.SurfaceMapDisplay.Properties.Resources;

namespace ZenteRix.Plugins.SurfaceMapDisplay.SurfaceMap
{
	/// <summary>
	/// Defines the <see cref="SurfaceMapDisplayViewModel" />
	/// </summary>
	[AtlasDisplayViewModelDescriptor("Plugins.DisplayPlugins.SurfaceMapDisplay.TooltipText", "Plugins.DisplayPlugins.SurfaceMapDisplay.Title", @"Plugins/SurfaceMapDisplay/Resources/Icons/SurfaceMapDisplay.svg|DisplaySmall=Applications/BusinessX16.svg", "11.4FOA", "dvt.license.atlas.displays", ConnectivityRequirement.DataService | ConnectivityRequirement.Internet)]
	internal sealed class SurfaceMapDisplayViewModel : DisplayViewModelBase , ISurfaceMapDisplayViewModel
	{
		/// <summary>
		/// Defines the MaximumNumberOfParameters
		/// </summary>
		private const int MaximumNumberOfParameters = 2;

		/// <summary>
		/// Defines the MaximumNumberOfFixedSamples
		/// </summary>
		private const int MaximumNumberOfFixedSamples = 1000000;

		/// <summary>
		/// Defines the MaximumFixedFrequency
		/// </summary>
		private const int MaximumFixedFrequency = 1000;

		/// <summary>
		/// Defines the dataController
		/// </summary>
		private readonly IDataController dataController;

		/// <summary>
		/// Defines the dataProvider
		/// </summary>
		private readonly DataProvider dataProvider;

		/// <summary>
		/// Defines the displaySetManager
		/// </summary>
		private readonly IDisplaySetManager displaySetManager;

		/// <summary>
		/// Defines the updateLoop
		/// </summary>
		private readonly IUpdateLoop updateLoop;

		/// <summary>
		/// Defines the lastLapDataRange
		/// </summary>
		private DataRange lastLapDataRange;

		/// <summary>
		/// Defines the primaryDisplaySet
		/// </summary>
		private IDisplaySet primaryDisplaySet;

		/// <summary>
		/// Defines the session whose LapsRebuilt event this display handles
		/// </summary>
		private ICompositeSessionController subscribedCompositeSession;

		/// <summary>
		/// Defines the validMapDefinition
		/// </summary>
		private bool validMapDefinition;

		/// <summary>
		/// Initializes a new instance of the <see cref="SurfaceMapDisplayViewModel"/> class.
		/// </summary>
		/// <param name="logger">The logger<see cref="ILogger"/></param>
		/// <param name="signalBus">The signalBus<see cref="ISignalBus"/></param>
		/// <param name="metrics">The metrics<see cref="IAtlasMetrics"/></param>
		/// <param name="atlasEnvironmentInfoProvider">The atlasEnvironmentInfoProvider<see cref="IAtlasEnvironmentInfoProvider"/></param>
		/// <param name="dialogProvider">The dialogProvider<see cref="IDialogProvider"/></param>
		/// <param name="contextMenuManager">The contextMenuManager<see cref="IContextMenuManager"/></param>
		/// <param name="shutdownProcessRegistry">The shutdownProcessRegistry<see cref="IShutdownProcessRegistry"/></param>
		/// <param name="activeDisplayManager">The activeDisplayManager<see cref="IActiveDisplayManager"/></param>
		/// <param name="dispatcherSchedulerProvider">The dispatcherSchedulerProvider<see cref="IDispatcherSchedulerProvider"/></param>
		/// <param name="sessionService">The sessionService<see cref="ISessionService"/></param>
		/// <param name="scene">The scene<see cref="ISurfaceMapScene"/></param>
		/// <param name="displaySetManager">The displaySetManager<see cref="IDisplaySetManager"/></param>
		/// <param name="displaySetProviderFactory">The displaySetProviderFactory<see cref="IDisplaySetProviderFactory"/></param>
		/// <param name="dataControllerFactory">The dataControllerFactory<see cref="IDataControllerFactory"/></param>
		/// <param name="workbookService">The workbookService<see cref="IWorkbookService"/></param>
		/// <param name="displayPropertiesController">The displayPropertiesController<see cref="IDisplayPropertiesController"/></param>
		/// <param name="parameterSetProvider">The parameterSetProvider<see cref="IParameterSetProvider"/></param>
		/// <param name="parameterSetProviderCacheService">The parameterSetProviderCacheService<see cref="IParameterSetProviderCacheService"/></param>
		/// <param name="parameterPropertiesController">The parameterPropertiesController<see cref="IParameterPropertiesController"/></param>
		/// <param name="updateLoop">The updateLoop<see cref="IUpdateLoop"/></param>
		/// <param name="defaultXAxisMappingProvider">The defaultXAxisMappingProvider<see cref="IDefaultXAxisMappingProvider"/></param>
		/// <param name="windowLoader">The windowLoader<see cref="IWindowLoader"/></param>
		public SurfaceMapDisplayViewModel(ILogger logger, ISignalBus signalBus, IAtlasMetrics metrics,
											IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider,
											IContextMenuManager contextMenuManager, IShutdownProcessRegistry shutdownProcessRegistry,
											IActiveDisplayManager activeDisplayManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
											ISessionService sessionService, ISurfaceMapScene scene, IDisplaySetManager displaySetManager,
											IDisplaySetProviderFactory displaySetProviderFactory, IDataControllerFactory dataControllerFactory,
											IWorkbookService workbookService,
											IDisplayPropertiesController displayPropertiesController, IParameterSetProvider parameterSetProvider,
											IParameterSetProviderCacheService parameterSetProviderCacheService,
											IParameterPropertiesController parameterPropertiesController, IUpdateLoop updateLoop, IDefaultXAxisMappingProvider defaultXAxisMappingProvider, 
											IWindowLoader windowLoader = null)
			: base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager,
				   shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider, sessionService, workbookService,
				   displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService, parameterPropertiesController, windowLoader)
		{
			Scene = scene;
			this.displaySetManager = displaySetManager;
			this.updateLoop = updateLoop;

			// The display-set provider and data controller share the base ParameterSetProvider, so
			// this must run after the base constructor has created it.
			DisplaySetProvider = displaySetProviderFactory.Create(ParameterSetProvider);

			dataController = dataControllerFactory.Create(DisplaySetProvider, ParameterSetProvider);

			// The display accepts at most two parameters, which become the two axes of the
			// surface.
			SetMaximumNumberOfParameters(MaximumNumberOfParameters);

			ParameterSetProvider.SetXAxisMappingInstance(defaultXAxisMappingProvider.DefaultXAxisMappingInstance);

			dataProvider = new DataProvider(Logger);

			SubscribeToEvents();
			SubscribeToDisplaySetManagerEvents();

			// This handler forwards colour-property changes to the scene, because those setters do
			// not update the scene directly.
			PropertyChanged += UpdatePropertyRelatedItems;
		}

		/// <summary>
		/// Gets or sets the AxisFontSize
		/// </summary>
		public int AxisFontSize
		{
			get => GetPropertyValue(12);
			set
			{
				SetPropertyValue(value);
				Scene.AxisFontSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the AxisLabels
		/// </summary>
		public AxisLabels AxisLabels
		{
			get => GetPropertyValue(AxisLabels.Units);
			set
			{
				SetPropertyValue(value);
				Scene.AxisLabels = value;
			}
		}

		/// <summary>
		/// Gets the BackgroundColor
		/// </summary>
		public override AtlasColor BackgroundColor
		{
			get
			{
				// DisplayBackgroundColor is only set in displays saved with the older Color
				// property. It is moved into BackgroundColor once and then removed from the model,
				// so later reads skip this branch.
				var color = DisplayBackgroundColor;
				if (color != default)
				{
					Model.RemoveValue(nameof(DisplayBackgroundColor));
					// The assignment stores the converted value through the setter before
					// returning it, so the conversion is persisted by the first read.
					return BackgroundColor = color.ToAtlasColor();
				}

				return GetPropertyValue(AtlasColors.Black);
			}
			set => SetPropertyValue(BackgroundColor, value);
		}

		/// <summary>
		/// Gets or sets the BorderColor
		/// </summary>
		public Color BorderColor
		{
			get => GetPropertyColorValue(Colors.LightGray);
			set => SetPropertyColorValue(BorderColor, value);
		}

		/// <summary>
		/// Gets or sets the BorderWidth
		/// </summary>
		public int BorderWidth
		{
			get => GetPropertyValue(1);
			set
			{
				SetPropertyValue(value);
				Scene.BorderWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the ColoringMode
		/// </summary>
		public ColoringMode ColoringMode
		{
			get => GetPropertyValue(ColoringMode.Gradient);
			set
			{
				SetPropertyValue(value);
				Scene.UpdateColoringMode(value);
			}
		}

		/// <summary>
		/// Gets or sets the ColorMap
		/// </summary>
		public bool ColorMap
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.UpdateMapAppearance(ShowMap, value);
			}
		}

		/// <summary>
		/// Gets the ContextMenuItems
		/// </summary>
		public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => GetContextMenuItemsForDisplay();

		/// <summary>
		/// Gets or sets the CursorPointColor
		/// </summary>
		public Color CursorPointColor
		{
			get => GetPropertyColorValue(Colors.Red);
			set => SetPropertyColorValue(CursorPointColor, value);
		}

		/// <summary>
		/// Gets or sets the CursorPointSize
		/// </summary>
		public int CursorPointSize
		{
			get => GetPropertyValue(5);
			set
			{
				SetPropertyValue(value);
				Scene.CursorPointSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the DataPointMode
		/// </summary>
		public DataPointMode DataPointMode
		{
			get => GetPropertyValue(DataPointMode.FixedFrequency);
			set
			{
				// The data is refetched only when the stored value actually changes.
				if (SetPropertyValue(DataPointMode, value))
				{
					dataController.DataPointMode = value;
					RefreshData();
				}
			}
		}

		/// <summary>
		/// Gets or sets the DataPointSize
		/// </summary>
		public int DataPointSize
		{
			get => GetPropertyValue(1);
			set
			{
				SetPropertyValue(value);
				Scene.DataSeriesSize = value;
			}
		}

		/// <summary>
		/// Gets the DisplayBackgroundColor
		/// This property is only used for converting displays saved by earlier versions
		/// </summary>
		private Color DisplayBackgroundColor
		{
			get => GetPropertyValue(default(Color));
		}

		/// <summary>
		/// Gets the DisplayPropertiesViewName
		/// </summary>
		public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;

		/// <summary>
		/// Gets or sets the DisplaySetColors
		/// </summary>
		public AtlasColor[] DisplaySetColors
		{
			get => GetPropertyValue(Array.Empty<AtlasColor>());
			set => SetPropertyValue(DisplaySetColors, value);
		}

		/// <summary>
		/// Gets the DisplaySetProvider
		/// </summary>
		public IDisplaySetProvider DisplaySetProvider { get; }

		/// <summary>
		/// Gets or sets the FixedFrequencyHertz
		/// </summary>
		public double FixedFrequencyHertz
		{
			get => GetPropertyValue(20.0);
			set
			{
				if (FixedFrequencyHertz.Equals(value))
				{
					return;
				}

				// Zero, negative values and anything above 1000 Hz are rejected with a status
				// message, and the stored value is left unchanged. The equality check above it
				// avoids a redundant refresh.
				if (value <= 0 || value > MaximumFixedFrequency)
				{
					SignalBus.SendStatusMessage(Resources.StatusBarMessageFixedFrequencyOutOfRange, Api.Status.StatusMessageState.Error);
					return;
				}

				SetPropertyValue(value);
				dataController.FixedFrequencyHertz = value;
				RefreshData();
			}
		}

		/// <summary>
		/// Gets or sets the FixedSampleCount
		/// </summary>
		public int FixedSampleCount
		{
			get => GetPropertyValue(10000);
			set
			{
				if (FixedSampleCount.Equals(value))
				{
					return;
				}

				// Accepted counts are from 1 to 1,000,000. Anything outside that range is reported
				// on the status bar and not stored.
				if (value <= 0 || value > MaximumNumberOfFixedSamples)
				{
					SignalBus.SendStatusMessage(Resources.StatusBarMessageNumberOfFixedSamplesOutOfRange, Api.Status.StatusMessageState.Error);
					return;
				}

				SetPropertyValue(value);
				dataController.FixedSampleCount = value;
				RefreshData();
			}
		}

		/// <summary>
		/// Gets or sets the LabelFontSize
		/// </summary>
		public int LabelFontSize
		{
			get => GetPropertyValue(12);
			set
			{
				SetPropertyValue(value);
				Scene.LabelFontSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the MapColor
		/// </summary>
		public Color MapColor
		{
			get => GetPropertyColorValue(Colors.White);
			set => SetPropertyColorValue(MapColor, value);
		}

		/// <summary>
		/// Gets or sets the MapDefinition
		/// </summary>
		public string MapDefinition
		{
			get => GetPropertyValue(string.Empty);
			set
			{
				// Re-assigning the same path returns early, so it does not delete and reload the
				// map.
				if (MapDefinition == value)
				{
					return;
				}
				SetPropertyValue(value);
				// The previous map is always cleared first, so an invalid path leaves the scene
				// with no map at all.
				Scene.DeleteMap();
				// A map is only accepted when the path has the expected extension and the file
				// exists at the time of assignment. Otherwise the old map stays deleted and cursor
				// and data-result updates are suppressed.
				validMapDefinition = value.EndsWith(Resources.MapDefinitionFileExtension) && File.Exists(value);

				if (validMapDefinition)
				{
					Scene.MapData = dataProvider.GetGridlinesDataSet(MapDefinition);
				}
			}
		}

		/// <summary>
		/// Gets or sets the MapOpacity
		/// </summary>
		public double MapOpacity
		{
			get => GetPropertyValue(0.7);
			set
			{
				SetPropertyValue(value);
				Scene.MapOpacity = value;
			}
		}

		/// <summary>
		/// Gets or sets the MapWireframeWidth
		/// </summary>
		public double MapWireframeWidth
		{
			get => GetPropertyValue(2.0);
			set
			{
				SetPropertyValue(value);
				Scene.MapWireframeWidth = value;
			}
		}

		/// <summary>
		/// Gets the ParameterPropertiesViewName
		/// </summary>
		public override string ParameterPropertiesViewName => Resources.ParameterPropertiesViewName;

		/// <summary>
		/// Gets or sets a value indicating whether RefreshPerLap
		/// </summary>
		public bool RefreshPerLap
		{
			get => GetPropertyValue(false);
			set
			{
				if (SetPropertyValue(RefreshPerLap, value))
				{
					RefreshData();
				}
			}
		}

		/// <summary>
		/// Gets or sets the Scene
		/// </summary>
		public ISurfaceMapScene Scene { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether ShowBackgroundBands
		/// </summary>
		public bool ShowBackgroundBands
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowBackgroundBands = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowDataPointTooltips
		/// </summary>
		public bool ShowDataPointTooltips
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowDataPointTooltips = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowMajorGridlines
		/// </summary>
		public bool ShowMajorGridlines
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowMajorGridlines = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowMajorTicks
		/// </summary>
		public bool ShowMajorTicks
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowMajorTicks = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowMap
		/// </summary>
		public bool ShowMap
		{
			get => GetPropertyValue(true);
			set
			{
				SetPropertyValue(value);
				Scene.UpdateMapAppearance(value, ColorMap);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowMapPointTooltips
		/// </summary>
		public bool ShowMapPointTooltips
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowMapPointTooltips = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowMinorGridlines
		/// </summary>
		public bool ShowMinorGridlines
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowMinorGridlines = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowMinorTicks
		/// </summary>
		public bool ShowMinorTicks
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowMinorTicks = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ShowXyzGizmo
		/// </summary>
		public bool ShowXyzGizmo
		{
			get => GetPropertyValue(false);
			set
			{
				SetPropertyValue(value);
				Scene.ShowXyzGizmo = value;
			}
		}

		/// <summary>
		/// Gets or sets the TextColor
		/// </summary>
		public Color TextColor
		{
			get => GetPropertyColorValue(Colors.LightGray);
			set => SetPropertyColorValue(TextColor, value);
		}

		/// <summary>
		/// The GetContextMenuItemsForDisplay
		/// </summary>
		/// <returns>The <see cref="List{IContextMenuItemViewModel}"/></returns>
		protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
		{
			var items = new List<IContextMenuItemViewModel>();

			items.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));

			items.AddRange(base.GetContextMenuItemsForDisplay());

			return items;
		}

		/// <summary>
		/// The NotifyShouldRetrieveDataChanged
		/// </summary>
		protected override void NotifyShouldRetrieveDataChanged()
		{
			base.NotifyShouldRetrieveDataChanged();

			// The base notification can arrive after disposal. Registering then would leave
			// entries in the update loop that nothing ever removes.
			if (IsDisposed)
			{
				return;
			}

			// The data controller and scene take part in the update loop only while data is
			// wanted. Re-registering triggers a fresh refresh, because updates may have been
			// missed while they were unregistered.
			if (ShouldRetrieveData)
			{
				updateLoop.Register(dataController, Title + "_dataController");
				updateLoop.Register(Scene, Title + "_ISurfaceMapScene");

				RefreshData();
			}
			else
			{
				updateLoop.Unregister(dataController);
				updateLoop.Unregister(Scene);
			}
		}

		/// <summary>
		/// The OnAllParameterSetControllersSyncedToSession
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ParameterSetControllersEventArgs"/></param>
		protected override void OnAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
		{
			Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
			{
				// This work is scheduled onto the dispatcher, so the display may have been
				// disposed before it runs.
				if (DisplaySetProvider.IsDisposed)
				{
					return;
				}
				// First, we need to adjust the composite session key on all the DisplaySets, so that the
				// other synced parameters can then join in correctly when they arrive. We only have to do this
				// if the parameter has already been identified as "available".
				foreach (var displaySet in DisplaySetProvider.DisplaySets.ToList())
				{
					// The sets are copied with ToList, so adding controllers below cannot change
					// the collection being enumerated.
					if (displaySet.ParameterControllers.Any(x => x != null && x.IsAvailable))
					{
						// This will take the composite session key from the first parameter.
						displaySet.SyncCompositeSessionKey();
					}
				}

				// Run through the synced controllers
				foreach (var parameterSetController in e.ParameterSetControllers)
				{
					foreach (var parameterController in parameterSetController.ParameterControllers)
					{
						DisplaySetProvider.AddParameterController(parameterController);
					}
				}

				// Then refresh data in background
				PeformBackgroundRefresh();
			});
		}

		/// <summary>
		/// The OnCompositeSessionContainerChanged
		/// </summary>
		protected override void OnCompositeSessionContainerChanged()
		{
			base.OnCompositeSessionContainerChanged();

			// Assign the current container to the DataController
			dataController.CompositeSessionContainer = CompositeSessionContainerController;

			// Set display visibility depending on whether the primary cs is included in the collection
			Scene.IsVisible = CompositeSessionContainerController != null
						   && DisplaySetProvider.DisplaySets.Any(x => x.ParameterCount > 1
																  && x.CompositeSessionKey == CompositeSessionContainerController.PrimaryCompositeSession?.Key);

			//Reset all the data sets that may already be on the chart, as the new primary composite session key might be different
			ResetSession();
		}

		/// <summary>
		/// The OnCompositeSessionRemoved
		/// </summary>
		/// <param name="compositeSessionInstanceIdentifier">The compositeSessionInstanceIdentifier<see cref="CompositeSessionIdentifier"/></param>
		protected override void OnCompositeSessionRemoved(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
		{
			base.OnCompositeSessionRemoved(compositeSessionInstanceIdentifier);

			// The current session is dropped from the scene when no composite session is left
			// visible.
			if (CompositeSessionContainerController == null
			 || !CompositeSessionContainerController.CompositeSessions.Any(x => x.IsVisible))
			{
				Scene.SetCurrentSession(null);
			}
		}

		/// <summary>
		/// The OnCompositeSessionRemoving
		/// </summary>
		/// <param name="compositeSessionInstanceIdentifier">The compositeSessionInstanceIdentifier<see cref="CompositeSessionIdentifier"/></param>
		protected override void OnCompositeSessionRemoving(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
		{
			// This unsubscribes from the primary session's lap events before the base class
			// removes it. Afterwards the session is no longer reachable through the container.
			UnSubscribeFromCompositeEvents(CompositeSessionContainerController.PrimaryCompositeSession);

			base.OnCompositeSessionRemoving(compositeSessionInstanceIdentifier);

			ResetSession();
		}

		/// <summary>
		/// The OnDataPointChanged
		/// </summary>
		/// <param name="session">The session<see cref="ICompositeSessionController"/></param>
		protected override void OnDataPointChanged(ICompositeSessionController session)
		{
			base.OnDataPointChanged(session);

			// Cursor points are drawn only while the display is live, a valid map is loaded and a
			// display set has been added.
			if (ShouldDisplayUpdate() && validMapDefinition && primaryDisplaySet != null)
			{
				Scene.UpdatePoint(session.Point, primaryDisplaySet.InstanceIdentifier);
			}
		}

		/// <summary>
		/// The OnDisposeManagedResources
		/// </summary>
		protected override void OnDisposeManagedResources()
		{
			updateLoop.Unregister(dataController);
			updateLoop.Unregister(Scene);
			if (subscribedCompositeSession != null)
			{
				UnSubscribeFromCompositeEvents(subscribedCompositeSession);
			}
			UnsubscribeFromEvents();
			UnsubscribeFromDisplaySetManagerEvents();
			// The display-set provider is deregistered from the manager under this display's
			// scope.
			displaySetManager.RemoveDisplaySetProvider(ScopeIdentity);

			// The handlers attached in HandleDisplaySetParameterAdded are detached here, because
			// those controllers outlive this view model.
			foreach (var parameterController in
				ParameterSetProvider.ParameterSetControllers.SelectMany(c => c.ParameterControllers))
			{
				parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
				parameterController.UnitsChanged -= HandleParameterControllerUnitsChanged;
			}

			base.OnDisposeManagedResources();
		}

		/// <summary>
		/// The OnInitialised
		/// </summary>
		protected override void OnInitialised()
		{
			base.OnInitialised();

			// This repeats the validity rule from the MapDefinition setter. Values restored from
			// the model bypass that setter, so they must be checked here as well.
			validMapDefinition = MapDefinition.EndsWith(Resources.MapDefinitionFileExtension) && File.Exists(MapDefinition);

			if (validMapDefinition)
			{
				Scene.MapData = dataProvider.GetGridlinesDataSet(MapDefinition);
			}

			// The scene receives every appearance setting in one call, because restored model
			// values do not go through the property setters that normally push them to the scene.
			Scene.Initialize(AxisLabels, AxisFontSize, LabelFontSize, MapColor, MapOpacity, MapWireframeWidth, ColorMap,
							 ColoringMode, ShowMap, ShowMapPointTooltips, ShowDataPointTooltips, ShowBackgroundBands,
							 ShowMajorGridlines, ShowMinorGridlines,
							 ShowMajorTicks, ShowMinorTicks, ShowXyzGizmo,
							 TextColor, BorderColor, BorderWidth, DataPointSize, CursorPointSize, CursorPointColor);
			Scene.Identity = ScopeIdentity.Identity;

			// The provider must be registered with the manager before its colours are applied and
			// parameters are added. Adding parameters raises DisplaySetAdded, and the handler
			// looks up display sets through this provider.
			displaySetManager.InitialiseDisplaySetProvider(ScopeIdentity, DisplaySetProvider);
			DisplaySetProvider.SetDisplaySetColors(DisplaySetColors);

			// The model values are pushed to the data controller before any parameters are loaded,
			// so the first refresh uses the saved sampling settings.
			ApplyModelProperties();
			InitializeParametersFromModel(ParameterSetProvider.ParameterSetControllers);
		}

		/// <summary>
		/// The OnParameterAdded
		/// </summary>
		/// <param name="parameterController">The parameterController<see cref="IParameterController"/></param>
		/// <param name="parameterSetController">The parameterSetController<see cref="IParameterSetController"/></param>
		protected override void OnParameterAdded(IParameterController parameterController,
												 IParameterSetController parameterSetController)
		{
			// This runs on the background dispatcher, so it is not guaranteed to happen before the
			// handlers that follow the add.
			Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher,
				() =>
				{
					// Parameters restored from a workbook are attached through the session-sync
					// path instead, and adding them here too would duplicate them.
					if (parameterController.IsSynchronisedFromWorkbook)
					{
						return;
					}

					DisplaySetProvider.AddParameterController(parameterController);

					SynchroniseCompareSetParameter(parameterController);
				});
		}

		/// <summary>
		/// The OnParameterClearing
		/// </summary>
		/// <param name="parameterController">The parameterController<see cref="IParameterController"/></param>
		protected override void OnParameterClearing(IParameterController parameterController)
		{
			base.OnParameterClearing(parameterController);

			parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
			parameterController.UnitsChanged -= HandleParameterControllerUnitsChanged;

			// The cached data for that parameter's composite session is cleared before the
			// parameter itself is removed.
			DisplaySetProvider.Clear(parameterController.CompositeSessionKey);
		}

		/// <summary>
		/// The OnParameterRemoving
		/// </summary>
		/// <param name="parameterController">The parameterController<see cref="IParameterController"/></param>
		protected override void OnParameterRemoving(IParameterController parameterController)
		{
			base.OnParameterRemoving(parameterController);

			parameterController.IsHiddenChanged -= HandleParameterControllerIsHiddenChanged;
			parameterController.UnitsChanged -= HandleParameterControllerUnitsChanged;

			DisplaySetProvider.Clear(parameterController.CompositeSessionKey);
			// Clearing must happen before unlinking, because Clear uses the composite session key
			// while the controller is still linked.
			DisplaySetProvider.RemoveAndUnlinkParameterController(parameterController);
		}

		/// <summary>
		/// The OnParameterSetControllerSyncedToSession
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ParameterSetControllersEventArgs"/></param>
		protected override void OnParameterSetControllerSyncedToSession(object sender,
																		ParameterSetControllersEventArgs e)
		{
			Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
			{
				// We need to match synced parameter sets to display sets for controllers that were created earlier.
				SynchroniseAvailableDisplaySet(e.ParameterSetControllers);
			});
		}

		/// <summary>
		/// The OnPrimarySessionChanged
		/// </summary>
		protected override void OnPrimarySessionChanged()
		{
			base.OnPrimarySessionChanged();
			// The scene is pointed at the new primary session and subscribed to its laps before
			// data is requested.
			ResetSession();
			RefreshData();
		}

		/// <summary>
		/// The RefreshData
		/// </summary>
		protected override void RefreshData()
		{
			var primaryCompositeSessionController = CompositeSessionContainerController?.PrimaryCompositeSession;

			if (primaryCompositeSessionController == null)
			{
				return;
			}

			if (ShouldOnlyReactToLapsChanges(primaryCompositeSessionController))
			{
				// In lap-only mode a refresh is requested only once a completed lap range is
				// known. Until then the call does nothing, rather than loading the whole session.
				if (lastLapDataRange != null)
				{
					dataController.RequestDataRefresh(lastLapDataRange);
				}
			}
			else if (primaryCompositeSessionController.Timebase is IDataRange dataRange)
			{
				dataController.RequestDataRefresh(dataRange);
			}
		}

		/// <summary>
		/// The AddParameterDisplaySetToScene
		/// </summary>
		/// <param name="displaySet">The displaySet<see cref="IDisplaySet"/></param>
		private void AddParameterDisplaySetToScene(IDisplaySet displaySet)
		{
			// Adding the same set twice would duplicate its series, so an identifier that is
			// already present is skipped.
			if (Scene.ContainsParameterDisplaySet(displaySet.InstanceIdentifier))
			{
				return;     // already there?
			}

			// The first display set is marked selected, because later visibility toggles act on
			// the selected set.
			if (displaySet.DisplayIndex == 0)
			{
				displaySet.IsSelected = true;
			}

			Scene.AddDisplaySet(displaySet);
		}

		/// <summary>
		/// The ApplyModelProperties
		/// </summary>
		private void ApplyModelProperties()
		{
			dataController.DataPointMode = DataPointMode;
			dataController.FixedFrequencyHertz = FixedFrequencyHertz;
			dataController.FixedSampleCount = FixedSampleCount;
		}

		/// <summary>
		/// The ClearDisplaySets
		/// </summary>
		private void ClearDisplaySets()
		{
			if (ScopeIdentity == null)
			{
				return;
			}

			var currentSceneCompositeSession = Scene.CompositeSessionContainerController?.PrimaryCompositeSession;

			if (currentSceneCompositeSession == null)
			{
				return;
			}

			var displaySetsForScope =
				displaySetManager.GetDisplaySetsForScope(ScopeIdentity)
								 .Where(d => d.CompositeSessionKey == currentSceneCompositeSession.Key
										  && !d.AreParametersSynchronised);	// Sets that are not synchronized are not related,
																			// so we will allow them to clear.

			foreach (var parameterDisplaySet in displaySetsForScope)
			{
				// The data result is nulled before Clear, so the scene does not redraw stale data
				// while the set is emptied.
				parameterDisplaySet.SetDataResult(null);
				parameterDisplaySet.Clear();
			}
		}

		/// <summary>
		/// The HandleDisplaySetAdded
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="IdentifierEventArgs{Guid}"/></param>
		private void HandleDisplaySetAdded(object sender, IdentifierEventArgs<Guid> e)
		{
			var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
			if (displaySet != null)
			{
				// The most recently added set becomes the one used for cursor updates. With at
				// most two parameters there is a single set per session.
				primaryDisplaySet = displaySet;

				SubscribeToDisplaySetEvents(displaySet);
				AddParameterDisplaySetToScene(displaySet);
				Scene.DataSeriesColor = displaySet.Color.ToMediaColor();
			}
		}

		/// <summary>
		/// The HandleDisplaySetColorChanged
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ValueChangedEventArgs{AtlasColor[]}"/></param>
		private void HandleDisplaySetColorChanged(object sender, ValueChangedEventArgs<AtlasColor[]> e)
		{
			var displaySetColors = e.NewValue;
			DisplaySetColors = displaySetColors;

			// An empty colour array still replaces the stored colours, but the series colour is
			// kept.
			if (displaySetColors.Length > 0)
			{
				Scene.DataSeriesColor = e.NewValue[0].ToMediaColor();
			}
		}

		/// <summary>
		/// The HandleDisplaySetParameterAdded
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ParameterControllerEventArgs"/></param>
		private void HandleDisplaySetParameterAdded(object sender, ParameterControllerEventArgs e)
		{
			// These handlers are detached in OnParameterClearing, OnParameterRemoving and
			// disposal. Each of those paths must remove both of them.
			e.Parameter.IsHiddenChanged += HandleParameterControllerIsHiddenChanged;
			e.Parameter.UnitsChanged += HandleParameterControllerUnitsChanged;
			// This always reads the first display set. A set is only complete with two parameters,
			// so the label names are filled in only when both are present.
			var parameterSet = DisplaySetProvider.DisplaySets[0];
			var parameterControllers = parameterSet.ParameterControllers;

			if (parameterSet.IsComplete)
			{
				Scene.SetParameterNamesForLabelText(parameterControllers[0].Name, parameterControllers[1].Name);
			}
			else
			{
				Scene.SetParameterNamesForLabelText(string.Empty, string.Empty);
			}

			RefreshData();
		}

		/// <summary>
		/// The HandleDisplaySetRemoved
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="IdentifierEventArgs{Guid}"/></param>
		private void HandleDisplaySetRemoved(object sender, IdentifierEventArgs<Guid> e)
		{
			var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
			if (displaySet != null)
			{
				UnsubscribeFromDisplaySetEvents(displaySet);
				// Removing any known set clears the cursor target, so cursor updates stop until
				// another set is added.
				primaryDisplaySet = null;
			}

			// The scene removal runs even when the provider no longer knows the set, so nothing is
			// left on the chart.
			Scene.RemoveDisplaySet(e.Identifier);
		}

		/// <summary>
		/// The HandleDisplaySetSynchronised
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="IdentifierEventArgs{Guid}"/></param>
		private void HandleDisplaySetSynchronised(object sender, IdentifierEventArgs<Guid> e)
		{
			var displaySet = DisplaySetProvider.GetDisplaySet(e.Identifier);
			if (displaySet == null || Scene.ContainsParameterDisplaySet(e.Identifier))
			{
				return;       // clear, or already there?
			}

			Scene.AddDisplaySet(displaySet);
		}

		/// <summary>
		/// The HandleParameterControllerIsHiddenChanged
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ValueChangedEventArgs{bool}"/></param>
		private void HandleParameterControllerIsHiddenChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			Scene.ToggleSelectedDisplaySetVisibility();
		}

		/// <summary>
		/// The HandleParameterControllerUnitsChanged
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ValueChangedEventArgs{string}"/></param>
		private void HandleParameterControllerUnitsChanged(object sender, ValueChangedEventArgs<string> e)
		{
			var parameterSet = DisplaySetProvider.DisplaySets[0];
			var parameterControllers = parameterSet.ParameterControllers;

			if (parameterSet.IsComplete)
			{
				Scene.SetParameterUnitsForLabelText(parameterControllers[0].Units, parameterControllers[1].Units);
			}
			else
			{
				Scene.SetParameterUnitsForLabelText(string.Empty, string.Empty);
			}
		}

		/// <summary>
		/// The HandleParameterDisplaySetDataResultChanged
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="eventArgs">The eventArgs<see cref="EventArgs"/></param>
		private void HandleParameterDisplaySetDataResultChanged(object sender, EventArgs eventArgs)
		{
			// Data results are ignored while no valid map is loaded, because the surface is drawn
			// over the map.
			if (!validMapDefinition)
			{
				return;
			}

			if (!(sender is IDisplaySet displaySet))
			{
				return;
			}

			Scene.UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
		}

		/// <summary>
		/// The HandleParameterSetProviderParameterControllerAdded
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ParameterControllerEventArgs"/></param>
		private void HandleParameterSetProviderParameterControllerAdded(object sender,
																		ParameterControllerEventArgs e)
		{
			// Only parameters of the primary session change visibility. The scene is shown once at
			// least two parameter sets exist.
			if (e.Parameter.CompositeSessionKey != CompositeSessionContainerController?.PrimaryCompositeSession?.Key)
			{
				return;
			}

			Scene.IsVisible = ParameterSetProvider.ParameterSetControllers.Count >= 2;
		}

		/// <summary>
		/// The HandleParameterSetProviderParameterSetControllerRemoved
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="ParameterSetControllerEventArgs"/></param>
		private void HandleParameterSetProviderParameterSetControllerRemoved(object sender,
																			 ParameterSetControllerEventArgs e)
		{
			Scene.IsVisible = ParameterSetProvider.ParameterSetControllers.Count >= 2;
		}

		/// <summary>
		/// The InitializeParametersFromModel
		/// </summary>
		/// <param name="parameterSetControllers">The parameterSetControllers<see cref="IEnumerable{IParameterSetController}"/></param>
		private void InitializeParametersFromModel(IEnumerable<IParameterSetController> parameterSetControllers)
		{
			foreach (var parameterSetController in parameterSetControllers)
			{
				DisplaySetProvider.AddParameterSetController(parameterSetController);
			}
		}

		/// <summary>
		/// Performs a background refresh, specifically so we can refresh the chart
		/// when parameters are arriving asynchronously.
		/// </summary>
		private void PeformBackgroundRefresh()
		{
			Scheduler.Schedule(DispatcherSchedulerProvider.BackgroundDispatcher, () =>
			{
				//Reset all the data sets that may already be on the chart, as the new primary composite session key will be different
				ResetSession();
				RefreshData();
			});
		}

		/// <summary>
		/// Composite session laps changed event handler
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="EventArgs"/></param>
		private void PrimaryCompositeSessionLapsRebuilt(object sender, EventArgs e)
		{
			var primaryCompositeSession = CompositeSessionContainerController.PrimaryCompositeSession;
			var laps = primaryCompositeSession.Laps;
			var lapCount = laps.Count;

			if (lapCount > 1)
			{
				// The lap being recorded is always last in the list, so the second-to-last entry
				// is the most recent completed lap. With 5 laps, index 3 is used. With 0 or 1 laps
				// the previous range is kept, and it stays null until a second lap appears.
				var lastLap = laps[(lapCount) - 2];
				// EndTime is read with .Value, which assumes every lap before the last one has a
				// recorded end time.
				lastLapDataRange = new DataRange(lastLap.StartTime, lastLap.EndTime.Value);
			}

			if (RefreshPerLap)
			{
				// This runs whenever RefreshPerLap is set, even when lastLapDataRange has never
				// been assigned. In that case the range passed on is null.
				dataController.RequestDataRefresh(lastLapDataRange);
			}
		}

		/// <summary>
		/// The ResetSession
		/// </summary>
		private void ResetSession()
		{
			if (CompositeSessionContainerController == null)
			{
				return;
			}

			if (Scene == null)
			{
				return;
			}

			Scene.CompositeSessionContainerController = CompositeSessionContainerController;
			var primaryCompositeSession = CompositeSessionContainerController.PrimaryCompositeSession;

			if (primaryCompositeSession == null)
			{
				return;
			}

			// The LapsRebuilt handler moves from the session it was attached to, so each reset
			// leaves exactly one attached.
			if (subscribedCompositeSession != null)
			{
				UnSubscribeFromCompositeEvents(subscribedCompositeSession);
			}
			subscribedCompositeSession = primaryCompositeSession;
			SubscribeToCompositeEvents(primaryCompositeSession);
			Scene.SetCurrentSession(primaryCompositeSession);
			ClearDisplaySets();
			// The scene is reset after the display sets are cleared, so it starts from empty data.
			Scene.Reset();
		}

		/// <summary>
		/// The ShouldDisplayUpdate
		/// </summary>
		/// <returns>The <see cref="bool"/></returns>
		private bool ShouldDisplayUpdate()
		{
			return !IsDisposed && ShouldRetrieveData;
		}

		/// <summary>
		/// The ShouldOnlyReactToLapsChanges
		/// </summary>
		/// <param name="compositeSessionController">The compositeSessionController<see cref="ICompositeSessionController"/></param>
		/// <returns>The <see cref="bool"/></returns>
		private bool ShouldOnlyReactToLapsChanges(ICompositeSessionController compositeSessionController)
		{
			// This returns true only for an abandoned session that is not being panned, with
			// per-lap refresh on. Every other combination falls back to a refresh over the full
			// timebase range.
			if (RefreshPerLap)
			{
				if (compositeSessionController.State == SessionState.Abandoned)
				{
					if (CompositeSessionContainerController.PannerState() == PanningState.NotPanning)
					{
						return true;
					}
				}
				else if (compositeSessionController.State == SessionState.Loading)
				{
					if (CompositeSessionContainerController.PannerState() == PanningState.Busy)
					{
						return false;
					}

					CompositeSessionContainerController.PannerState();

					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Subscribes to composite event.
		/// </summary>
		/// <param name="primaryCompositeSession">The primary composite session.</param>
		private void SubscribeToCompositeEvents(ICompositeSessionController primaryCompositeSession)
		{
			primaryCompositeSession.LapsRebuilt += PrimaryCompositeSessionLapsRebuilt;
		}

		/// <summary>
		/// The SubscribeToDisplaySetEvents
		/// </summary>
		/// <param name="displaySet">The displaySet<see cref="IDisplaySet"/></param>
		private void SubscribeToDisplaySetEvents(IDisplaySet displaySet)
		{
			displaySet.DataResultChanged += HandleParameterDisplaySetDataResultChanged;
		}

		/// <summary>
		/// The SubscribeToDisplaySetManagerEvents
		/// </summary>
		private void SubscribeToDisplaySetManagerEvents()
		{
			DisplaySetProvider.DisplaySetSynchronised += HandleDisplaySetSynchronised;
			DisplaySetProvider.DisplaySetAdded += HandleDisplaySetAdded;
			DisplaySetProvider.DisplaySetRemoved += HandleDisplaySetRemoved;
			DisplaySetProvider.DisplaySetParameterAdded += HandleDisplaySetParameterAdded;
			DisplaySetProvider.DisplaySetsColorsChanged += HandleDisplaySetColorChanged;
		}

		/// <summary>
		/// Subscribes to the parameter set provider.
		/// </summary>
		private void SubscribeToEvents()
		{
			if (IsDisposed)
			{
				return;
			}

			ParameterSetProvider.ParameterSetControllerRemoved += HandleParameterSetProviderParameterSetControllerRemoved;
			ParameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
		}

		/// <summary>
		/// The SynchroniseAvailableDisplaySet
		/// </summary>
		/// <param name="parameterSetControllers">The parameterSetControllers<see cref="IEnumerable{IParameterSetController}"/></param>
		private void SynchroniseAvailableDisplaySet(IEnumerable<IParameterSetController> parameterSetControllers)
		{
			foreach (var parameterSetController in parameterSetControllers)
			{
				// A synced parameter set is matched to an existing synchronised display set
				// through the instance identifier of that set's first parameter. Sets with no
				// match are left as they are.
				var displaySet = DisplaySetProvider.DisplaySets?.FirstOrDefault(ds =>
					ds.AreParametersSynchronised
					&& ds.ParameterControllers[0] is IParameterController parameterControllerNotNull &&
					parameterSetController.ParameterControllers.Any(p =>
						p is IParameterController pNotNull && pNotNull.InstanceIdentifier ==
						ds.ParameterControllers[0].InstanceIdentifier));

				if (displaySet == null)
				{
					continue;
				}

				displaySet.SyncCompositeSessionKey();
			}
		}

		/// <summary>
		/// Compare Set parameter has to be treated differently to enable comparison between differently-named sessions.
		/// This normally causes the parameter plot to not be produced because it doesn't share a composite session key with the composite session.
		/// </summary>
		/// <param name="parameterController"></param>
		private void SynchroniseCompareSetParameter(IParameterController parameterController)
		{
			// Once a compare set is added we need to update the parameter display. There could be multiple sets added
			// so we just update them all.
			if (parameterController.Model.IsCompareSetParameter)
			{
				// Compare-set parameters come from sessions with other keys, so every set's key is
				// re-synced so the plot can be produced.
				foreach (var displaySet in DisplaySetProvider.DisplaySets)
				{
					displaySet.SyncCompositeSessionKey();
				}

				RefreshData();
			}
		}

		/// <summary>
		/// Unsubscribe from composite events.
		/// </summary>
		/// <param name="primaryCompositeSession">The primary composite session.</param>
		private void UnSubscribeFromCompositeEvents(ICompositeSessionController primaryCompositeSession)
		{
			primaryCompositeSession.LapsRebuilt -= PrimaryCompositeSessionLapsRebuilt;
		}

		/// <summary>
		/// The UnsubscribeFromDisplaySetEvents
		/// </summary>
		/// <param name="displaySet">The displaySet<see cref="IDisplaySet"/></param>
		private void UnsubscribeFromDisplaySetEvents(IDisplaySet displaySet)
		{
			displaySet.DataResultChanged -= HandleParameterDisplaySetDataResultChanged;
		}

		/// <summary>
		/// The UnsubscribeFromDisplaySetManagerEvents
		/// </summary>
		private void UnsubscribeFromDisplaySetManagerEvents()
		{
			DisplaySetProvider.DisplaySetSynchronised -= HandleDisplaySetSynchronised;
			DisplaySetProvider.DisplaySetAdded -= HandleDisplaySetAdded;
			DisplaySetProvider.DisplaySetRemoved -= HandleDisplaySetRemoved;
			DisplaySetProvider.DisplaySetParameterAdded -= HandleDisplaySetParameterAdded;
			DisplaySetProvider.DisplaySetsColorsChanged -= HandleDisplaySetColorChanged;
		}

		/// <summary>
		/// Unsubscribes from the parameter set provider.
		/// </summary>
		private void UnsubscribeFromEvents()
		{
			ParameterSetProvider.ParameterSetControllerRemoved -= HandleParameterSetProviderParameterSetControllerRemoved;
			ParameterSetProvider.ParameterControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
		}

		/// <summary>
		/// The UpdatePropertyRelatedItems
		/// </summary>
		/// <param name="sender">The sender<see cref="object"/></param>
		/// <param name="e">The e<see cref="PropertyChangedEventArgs"/></param>
		private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
		{
			// Colour properties are stored through SetPropertyColorValue without touching the
			// scene, so the change notification is what pushes them to it.
			switch (e.PropertyName)
			{
				case nameof(BorderColor):
					Scene.BorderColor = BorderColor;
					break;
				case nameof(CursorPointColor):
					Scene.CursorPointColor = CursorPointColor;
					break;
				case nameof(BackgroundColor):
					Scene.DisplayBackgroundColor = BackgroundColor.ToMediaColor();
					break;
				case nameof(MapColor):
					Scene.MapColor = MapColor;
					break;
				case nameof(TextColor):
					// The text colour is handed to the scene as a brush, while the other colours
					// are passed as plain colours.
					Scene.TextColor = TextColor.ToSolidColorBrush(true);
					break;
			}
		}
	}
}
