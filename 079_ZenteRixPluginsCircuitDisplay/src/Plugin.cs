/*
 * Connects the circuit display plugin to the host. An Autofac module registers the plugin, its
 * views, view models and services, and scans this assembly for key input commands. The plugin
 * itself is resolved with host services injected. When Initialise is called, it registers the menu
 * entry, the display with its toolbar and property panels, the key handlers, the editor window and
 * the configuration view with host registries. Last, it merges a property grid editor dictionary
 * into the application resources.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Features.Scanning;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Commands;
using ZenteRix.Plugins.CircuitDisplay.Interfaces;
using ZenteRix.Plugins.CircuitDisplay.ViewModels;
using ZenteRix.Plugins.CircuitDisplay.Services;
using ZenteRix.Plugins.CircuitDisplay.Views;
using ZenteRix.Plugins.CircuitDisplay.Views.Editor;

namespace ZenteRix.Plugins.CircuitDisplay
{
    /// <summary>
    /// The Export attribute publishes this Autofac module to MEF under the IModule contract, and
    /// Load adds its registrations to the given ContainerBuilder.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin, IAtlasDisplayPlugin>();
            builder.RegisterType<CircuitDisplayView>();
            builder.RegisterType<CircuitDisplayViewModel>();
            builder.RegisterSingleInstance<CircuitDisplayPropertiesViewModel>();
            builder.RegisterType<CircuitParameterPropertiesViewModel>();
            builder.RegisterSingleInstance<CircuitService, ICircuitService>();
            builder.RegisterSingleInstance<CircuitConfigurationService, ICircuitConfigurationService>();
            builder.RegisterSingleInstance<LoadLegacyCircuitService, ILoadLegacyCircuitService>();
            builder.RegisterSingleInstance<DataContractPersistenceService, IDataContractPersistenceService>();

            this.RegisterKeyHandlingCommands(builder);
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Registers every type in this plugin's assembly that implements IKeyInputCommandInfo
            // as that interface, so a new key command class is picked up without editing Load.
            // Assembly.GetTypes throws ReflectionTypeLoadException if any type in the assembly
            // fails to load, which would stop Load.
            builder.RegisterTypes(this.GetType().Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }
    }

    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        /// <summary>
        /// Pack URI to a 16x16 image compiled into this assembly, used for both the menu and
        /// toolbar entries below.
        /// </summary>
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.CircuitDisplay;component/Resources/Images/MetroDark/CircuitDisplay16x16.png";

        /// <summary>
        /// Licence option handed to the base class together with the licence service; any gating
        /// based on it happens in the base class.
        /// </summary>
        private const string PluginLicenceOption = "Event";

        private readonly ICircuitConfigurationService circuitConfigurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly IDisplayRegistry displayRegistry;
        private readonly IKeyActionService keyActionService;
        private readonly IMenuRegistry menuRegistry;
        private readonly IViewService viewService;

        /// <summary>
        /// Every dependency comes from the container built from PluginModule. The constructor only
        /// stores them, and all registration with host services waits until Initialise.
        /// </summary>
        public Plugin(
            IDisplayRegistry displayRegistry,
            IViewService viewService,
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            IConfigurationViewRegister configurationViewRegister,
            ICircuitConfigurationService circuitConfigurationService,
            ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
            IKeyActionService keyActionService,
            IMenuRegistry menuRegistry,
            ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.displayRegistry = displayRegistry;
            this.menuRegistry = menuRegistry;
            this.viewService = viewService;
            this.configurationViewRegister = configurationViewRegister;
            this.circuitConfigurationService = circuitConfigurationService;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
            this.keyActionService = keyActionService;
        }

        public override void Initialise()
        {
            base.Initialise();

            // Adds a menu entry that runs ShowCircuitEditorCommand, tied to this plugin's
            // Identifier, with the Tools and Circuit Editor resource strings as its path and
            // label.
            this.menuRegistry.Register<ShowCircuitEditorCommand>(
                this.Identifier,
                290,
                Properties.Resources.MenuItemTools,
                Properties.Resources.MenuItemCircuitEditor);

            // The display is keyed by the plugin Name, and the menu, toolbar and property
            // registrations below use the same Name, which links them to this display.
            this.displayRegistry.Register<CircuitDisplayView, CircuitDisplayViewModel>(this.Name);

            this.displayRegistry.RegisterMenu(this.Name, Properties.Resources.PluginDescription, Properties.Resources.PluginDescription, PluginIconPath);
            this.displayRegistry.RegisterToolbar(this.Name, Properties.Resources.PluginDescription, Properties.Resources.PluginDescription, PluginIconPath, true);
            this.displayRegistry.RegisterDisplayProperties<CircuitDisplayPropertiesViewModel>(this.Name);
            this.displayRegistry.RegisterParameterProperties<CircuitParameterPropertiesViewModel>(this.Name);

            // Both key handlers are bound to the display view model type rather than to an
            // instance.
            this.keyActionService.RegisterParameterBrowserKeyHandler<CircuitDisplayViewModel>();
            this.keyActionService.RegisterDisplayPropertiesKeyHandler<CircuitDisplayViewModel>();

            this.viewService.Register<CircuitEditorWindow, CircuitEditorViewModel>(Properties.Resources.CircuitEditorWindow);
            this.selectedParameterPresenterRegistry.Register(this.Name, typeof(IDefaultSelectedParameterPresenterView), typeof(IDefaultSelectedParameterPresenterViewModel), true);
            this.configurationViewRegister.RegisterPlugin<CircuitConfigurationView, CircuitConfigurationViewModel>(this.DisplayName);

            MergeEditorsIntoApplicationResources();
        }

        /// <summary>
        /// Builds the pack URI from the assembly name read at run time and adds
        /// PropertyGridEditors.xaml to the merged dictionaries of Application.Current, so its
        /// resources can be found from anywhere in the application. This needs a running WPF
        /// Application, and each call adds another dictionary.
        /// </summary>
        private static void MergeEditorsIntoApplicationResources()
        {
            var editorDictionary = new System.Windows.ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/" + typeof(Plugin).Assembly.GetName().Name + ";component/Resources/PropertyGridEditors.xaml", UriKind.Absolute)
            };
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(editorDictionary);
        }
    }
}
