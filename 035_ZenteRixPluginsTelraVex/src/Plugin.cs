/*
 * Plugs the telemetry recorder into the host. PluginModule is exported through MEF as an Autofac
 * module and registers Plugin together with single instances of the configuration,
 * connection-editor, repository, persistence and store services and the connection editor view and
 * view model. When the host calls Initialise, base initialisation runs first. Plugin then
 * registers, in order, the connection editor dialog, a file serializer for the connection-file
 * extension, the configuration defaults, the recorder and its editor, and the server-connections
 * configuration view. Plugin only registers with the host's services and keeps no state of its own
 * beyond the injected references.
 */
using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.TelraVex.Configuration;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Properties;
using ZenteRix.Plugins.TelraVex.Recorder;
using ZenteRix.Platform.Interfaces;


namespace ZenteRix.Plugins.TelraVex
{
    /// <summary>
    /// ELBETIA Telemetry Recorder Plugin
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasRecorderPlugin
    {
        /// <summary>
        /// Handed to the base constructor together with the licence service.
        /// </summary>
        private const string PluginLicenseOption = "ELBETIA Recorder";

        /// <summary>
        /// Container-injected services, assigned once in the constructor. Most are used only while
        /// Initialise runs. componentResolver is the exception: the serializer factory captures it
        /// and uses it every time that factory is invoked later.
        /// </summary>
        private readonly IRecorderEditorService recorderEditorService;
        private readonly IRecordersService recordersService;
        private readonly ITelraVexConfigurationService telraVexConfigurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly IViewService viewService;
        private readonly IFileSerializer fileSerializer;
        private readonly IComponentResolver componentResolver;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="pluginVersion">Plugin version information</param>
        /// <param name="assemblyInfoProvider">Assembly information provider,</param>
        /// <param name="recordersService">Recorders service</param>
        /// <param name="recorderEditorService">Recorder editor service</param>
        /// <param name="licenseService">License service</param>
        /// <param name="telraVexConfigurationService">ELBETIA Telemetry Recorder Configuration service</param>
        /// <param name="configurationViewRegister">Configuration view register</param>
        /// <param name="viewService">View service</param>
        /// <param name="fileSerializer">File serializer</param>
        /// <param name="componentResolver">Component resolver</param>
        public Plugin(IPluginVersion pluginVersion, 
                      IAssemblyInfoProvider assemblyInfoProvider,
                      IRecordersService recordersService, 
                      IRecorderEditorService recorderEditorService,
                      ILicenceService licenseService,
                      ITelraVexConfigurationService telraVexConfigurationService,
                      IConfigurationViewRegister configurationViewRegister,
                      IViewService viewService,
                      IFileSerializer fileSerializer,
                      IComponentResolver componentResolver) 
                      : base(pluginVersion, assemblyInfoProvider, licenseService, PluginLicenseOption)
        {
            // The constructor only stores references and does no registration. Version, assembly
            // info and licence arguments go to the base class instead of fields.
            this.recordersService = recordersService;
            this.recorderEditorService =recorderEditorService;
            this.telraVexConfigurationService = telraVexConfigurationService;
            this.configurationViewRegister = configurationViewRegister;
            this.viewService = viewService;
            this.componentResolver = componentResolver;
            this.fileSerializer = fileSerializer;
        }

        /// <inheritdoc/>
        public override void Initialise()
        {
            // Base initialisation runs before any of the plugin's own registrations.
            base.Initialise();

            // Register all the views we can show
            RegisterViews();

            RegisterFileSerializer();

            // Defaults are registered before the recorder, its editor and the configuration view
            // are registered below.
            telraVexConfigurationService.RegisterDefaults();

            // The recorder and its editor share TelraVex.UniqueId, which is what pairs them.
            recordersService.Register<Recorder.TelraVex>(Recorder.TelraVex.UniqueId, Resources.RecorderName);
            // The second argument is passed through as given.
            recorderEditorService.Register<TelraVexView, TelraVexViewModel>(Recorder.TelraVex.UniqueId, "NTR");

             // The view's place in the configuration tree comes from the category and sub-category
             // that the configuration service reports.
             configurationViewRegister.Register<Configuration.ELBETIAServerConnectionsView, ELBETIAServerConnectionsViewModel>(telraVexConfigurationService.ConfigCategory, telraVexConfigurationService.ConfigSubCategory);
        }

        /// <summary>
        /// Registers the connection editor dialog under the identity that
        /// ELBETIAConnectionEditorService opens.
        /// </summary>
        private void RegisterViews()
        {
            viewService.Register<ELBETIAServerConnectionEditorView, ELBETIAServerConnectionEditorViewModel>(Resources.ServerConnectionEditorIdentity);
        }

        private void RegisterFileSerializer()
        {
            // The adapter is not resolved here. The lambda resolves IJsonFormatAdapter through
            // componentResolver each time the serializer invokes the factory.
            fileSerializer.Register(Resources.ELBETIAServerConnectionFileExtension, () => componentResolver.Resolve<IJsonFormatAdapter>());
        }
    }

    /// <summary>
    /// Autofac module for our plugin
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        /// <inheritdoc/>
        protected override void Load(ContainerBuilder builder)
        {
            // Plugin is exposed only as IAtlasRecorderPlugin and uses RegisterType, while every
            // other registration in this module uses RegisterSingleInstance.
            builder.RegisterType<Plugin, IAtlasRecorderPlugin>();
            builder.RegisterSingleInstance<TelraVexConfigurationService, ITelraVexConfigurationService>();
            // The ELBETIA implementations are registered under the INASCAR interfaces, so
            // consumers such as UniqueFriendlyNameValidationRule must resolve them by those
            // interface types.
            builder.RegisterSingleInstance<ELBETIAConnectionEditorService, INASCARConnectionEditorService>();
            builder.RegisterSingleInstance<ELBETIAServerConnectionRepository, INASCARServerConnectionRepository>();
            builder.RegisterSingleInstance<ELBETIAConnectionPersistenceService, INASCARConnectionPersistenceService>();
            builder.RegisterSingleInstance<ELBETIAServerConnectionStore, INASCARServerConnectionStore>();
            // The editor view and view model are registered under their concrete types, matching
            // the types that RegisterViews pairs with the editor identity.
            builder.RegisterSingleInstance<ELBETIAServerConnectionEditorView>();
            builder.RegisterSingleInstance<ELBETIAServerConnectionEditorViewModel>();
        }
    }
}
