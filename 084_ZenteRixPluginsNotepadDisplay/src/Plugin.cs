/*
 * Wires the Notepad display into the host. PluginModule is exported through MEF as an IModule, and
 * its Load registers with Autofac the plugin as IAtlasDisplayPlugin, the view, the view model, and
 * the properties view model through RegisterSingleInstance. When Plugin.Initialise is called, it
 * runs the base initialisation first and logs. It then registers the view and view model pair, a
 * menu entry and a toolbar entry, each under the plugin's Name with its DisplayName and icon.
 * Last, it registers the properties view model under a name taken from resources.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.NotepadDisplay.View;
using ZenteRix.Plugins.NotepadDisplay.ViewModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.NotepadDisplay
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Highly coupled class required to integrate the plugin into the shell.")]
	[Export(typeof(IModule))]
	public sealed class PluginModule : Autofac.Module
	{
		protected override void Load(Autofac.ContainerBuilder builder)
		{
			builder.RegisterType<Plugin>().As<IAtlasDisplayPlugin>();
			builder.RegisterType<NotepadDisplayView>();
			builder.RegisterType<NotepadDisplayViewModel>();
			builder.RegisterSingleInstance<NotepadDisplayPropertiesViewModel>();
		}
	}

	internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
	{
		private const string PluginInitialiseDebug = "Initialising new Notepad Display";
		private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.NotepadDisplay;component/Resources/Images/MetroDark/NotepadDisplay16x16.png";
		/// <summary>
		/// Handed to the licensed base class constructor as this plugin's licence option.
		/// </summary>
		private const string PluginLicenceOption = "Notepad";

		private readonly IDisplayRegistry displayRegistry;
		private readonly IViewRegistry viewRegistry;

		private readonly ILogger logger;

		public Plugin(ILogger logger, IDisplayRegistry displayRegistry, IViewRegistry viewRegistry, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService)
			: base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
		{
			this.logger = logger;
			this.displayRegistry = displayRegistry;
			this.viewRegistry = viewRegistry;
		}

		public override void Initialise()
		{
			base.Initialise();

			this.logger.Debug(PluginInitialiseDebug);

			// Name is the shared key for the display, menu and toolbar registrations below, so all
			// three calls must use the same value to refer to one display.
			this.displayRegistry.Register<NotepadDisplayView, NotepadDisplayViewModel>(this.Name);
			this.displayRegistry.RegisterMenu(this.Name, this.DisplayName, this.DisplayName, PluginIconPath);
			this.displayRegistry.RegisterToolbar(this.Name, this.DisplayName, this.DisplayName, PluginIconPath, true);

			this.viewRegistry.RegisterDisplayPropertiesViewModel<NotepadDisplayPropertiesViewModel>(Properties.Resources.DisplayPropertiesViewName);
		}
	}
}
