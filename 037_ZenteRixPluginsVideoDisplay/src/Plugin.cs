/*
 * Registers the video display with the host's display and view registries, but only when the
 * preview setting for the new video display is on and the VLC native library loads from a
 * libvlc/win-x64 folder beside this assembly. Initialise checks that setting first, then calls
 * InitializeVLC, and returns early if either fails, so nothing is registered and the display never
 * shows up. On success it registers the view and view-model pair, a menu entry and a toolbar
 * entry, all keyed by the plugin's Name, plus the properties view model under a resource name.
 */
using System;
using System.IO;
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.VideoDisplay.Properties;
using ZenteRix.Plugins.VideoDisplay.View;
using ZenteRix.Plugins.VideoDisplay.ViewModel;

using LibVLCSharp.Shared;

namespace ZenteRix.Plugins.VideoDisplay
{
	internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
	{
		#region Constants
		private const string PluginLicenceOption = "Video";
		private const string PluginDescription = "Video Display";
		private const string PluginInitialiseDebug = "Initialising new Video Display";
		private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.VideoDisplay;component/Resources/Images/MetroDark/VideoPlayer16x16.png";
		#endregion

		#region Fields
		private readonly IDisplayRegistry displayRegistry;
		private readonly ILogger logger;
		private readonly IViewRegistry viewRegistry;

		private readonly IPreviewFeaturesConfigurationService previewFeaturesConfigurationService;
		#endregion

		#region Constructor
		public Plugin(ILogger logger, 
						IPluginVersion pluginVersion, 
						IDisplayRegistry displayRegistry, 
						IAssemblyInfoProvider assemblyInfoProvider, 
						IViewRegistry viewRegistry,
						ILicenceService licenceService,
						IPreviewFeaturesConfigurationService previewFeaturesConfigurationService) : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption) 
		{
			this.logger = logger;
			this.displayRegistry = displayRegistry;
			this.viewRegistry = viewRegistry;
			this.previewFeaturesConfigurationService = previewFeaturesConfigurationService;
		}
		#endregion

		#region Public Methods
		public override void Initialise()
		{
			// Checked before logging or loading VLC, so a disabled preview leaves the plugin
			// inert.
			if (!this.previewFeaturesConfigurationService.IsNewVideoDisplayEnabled) return;

			this.logger.Debug(PluginInitialiseDebug);

			// LibVLCSharp requires Core.Initialize before any LibVLC object is created, so
			// registration waits on it.
			if (!InitializeVLC()) return;

			// The same Name key ties this registration to the menu and toolbar entries below.
			this.displayRegistry.Register<VideoDisplayView, VideoDisplayViewModel>(this.Name);

			this.displayRegistry.RegisterMenu(this.Name, this.DisplayName, PluginDescription, PluginIconPath);
			this.displayRegistry.RegisterToolbar(this.Name, this.DisplayName, PluginDescription, PluginIconPath, true);

			this.viewRegistry.RegisterDisplayPropertiesViewModel<VideoDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
		}

		private bool InitializeVLC()
		{
			try
			{
				// For an assembly in <dir>, this gives <dir>\libvlc\win-x64; only the x64 folder
				// is tried.
				var libVlcDirectory = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location)!, "libvlc", "win-x64");

				this.logger.Information("Initializing VLC engine from dir " + libVlcDirectory + "...");

				Core.Initialize(libVlcDirectory);
            }
			catch (Exception ex)
			{
				// Any exception during path building or loading lands here, and false makes
				// Initialise skip every registration.
				this.logger.Information("VLC engine initialization error", ex);
				return false;
			}

			this.logger.Information("VLC engine initialized");

			return true;
		}
		#endregion
	}
}
