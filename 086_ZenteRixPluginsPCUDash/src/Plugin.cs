/*
 * Registers the PCU dash display and its editors with the host application. The constructor only
 * stores the injected registries and services and hands the licence option to the base class, so
 * no registration happens until Initialise runs. Initialise lets the base class initialise first,
 * then registers the configuration editor and the selected-parameter presenter, merges the
 * property-grid editor resources, and registers the display view, its menu and toolbar entries,
 * its property view models and its key handler. It finishes by sending a signal on the signal bus.
 */
using System.Diagnostics.CodeAnalysis;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Properties;
using ZenteRix.Plugins.PCUDash.Signals;
using ZenteRix.Plugins.PCUDash.ViewModels;
using ZenteRix.Plugins.PCUDash.Views;
using ContainerBuilderExtensions = ZenteRix.Api.Core.Autofac.ContainerBuilderExtensions;
using IDisplayRegistry = ZenteRix.Api.Presentation.Displays.IDisplayRegistry;

namespace ZenteRix.Plugins.PCUDash
{
    [ExcludeFromCodeCoverage]
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        /// <summary>
        /// WPF pack URI of the icon, shared by the menu and toolbar entries.
        /// </summary>
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.PCUDash;component/Resources/Images/MetroDark/PCU8Display16x16.png";
        /// <summary>
        /// Pack URI of the XAML resource dictionary that is merged into the application resources
        /// during Initialise.
        /// </summary>
        private const string PropertyGridEditors = "pack://application:,,,/ZenteRix.Plugins.PCUDash;component/Resources/PropertyGridEditors.xaml";
        /// <summary>
        /// Licence option name passed to the base class.
        /// </summary>
        private const string PluginLicenseOption = "PCU 8D";

        private readonly IDisplayRegistry displayRegistry;
        private readonly IKeyActionService keyActionService;
        private readonly IPcuDashConfigurationService pcuDashConfigurationService;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly ISignalBus signalBus;

        public Plugin(
            IDisplayRegistry displayRegistry,
            IPcuDashConfigurationService pcuDashConfigurationService,
            ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
            IKeyActionService keyActionService,
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            ILicenceService licenseService,
            ISignalBus signalBus)
            : base(pluginVersion, assemblyInfoProvider, licenseService, PluginLicenseOption)
        {
            this.displayRegistry = displayRegistry;
            this.pcuDashConfigurationService = pcuDashConfigurationService;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
            this.keyActionService = keyActionService;
            this.signalBus = signalBus;
        }

        public override void Initialise()
        {
            // Base initialisation runs first; Name and DisplayName, used as keys and labels below,
            // are inherited members.
            base.Initialise();

            pcuDashConfigurationService.RegisterEditor<PcuDashConfigurationView, PcuConfigurationViewModel>();

            selectedParameterPresenterRegistry.Register(Name, typeof(PcuDashSelectedParameterPresenterView), typeof(PcuDashSelectedParameterPresenterViewModel), true);

            // Adds the editor templates to the application-wide resources, so resource lookups
            // from any view in the application can find them.
            MergeEditorsIntoApplicationResources();

            // Each of these registrations is keyed on the same Name, which ties the view, view
            // model, menu, toolbar and property view models to one display.
            displayRegistry.Register<PcuDashDisplayView, PcuDashViewModel>(Name);
            displayRegistry.RegisterMenu(Name, DisplayName, Resources.PluginDescription, PluginIconPath);
            displayRegistry.RegisterToolbar(Name, DisplayName, Resources.PluginDescription, PluginIconPath, true);
            displayRegistry.RegisterDisplayProperties<PcuDashPropertiesViewModel>(Name);
            displayRegistry.RegisterParameterProperties<PcuDashParameterPropertiesViewModel>(Name);

            keyActionService.RegisterDisplayPropertiesKeyHandler<PcuDashViewModel>();

            selectedParameterPresenterRegistry.Register(Name, typeof(PcuDashSelectedParameterPresenterView), typeof(PcuDashSelectedParameterPresenterViewModel), true);

            // Sent only after every registration above has run.
            signalBus.Send(new PcuDashPluginInitialised());
        }

        private static void MergeEditorsIntoApplicationResources()
        {
            var editors = new System.Windows.ResourceDictionary { Source = new System.Uri(PropertyGridEditors) };

            // Application.Current is null outside a running WPF application, so this call needs
            // the host application to exist.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(editors);
        }
    }
}
