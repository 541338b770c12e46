/*
 * Connects the Stream API recorder to the host application. The constructor only stores the host
 * services it receives, and Initialise does the work: it registers the configuration defaults, the
 * configuration editor view, a serializer for the configuration file extension, the configuration
 * page, the recorder type and its editor view. Nothing is registered until Initialise runs. The
 * recorder and its editor are both keyed by the same StreamApiRecorder.UniqueId.
 */
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor;
using ZenteRix.Plugins.StreamApiRecorder.Properties;
using ZenteRix.Plugins.StreamApiRecorder.Recorder;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Plugins.StreamApiRecorder
{
    /// <summary>
    /// Builds on AtlasAssemblyPluginBase, which receives the version and assembly-info providers.
    /// The other seven constructor services are kept in fields for Initialise to use.
    /// </summary>
    internal sealed class Plugin : AtlasAssemblyPluginBase, IAtlasRecorderPlugin
    {
        private readonly IRecordersService recordersService;
        private readonly IRecorderEditorService recorderEditorService;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly IFileSerializer fileSerializer;
        private readonly IComponentResolver componentResolver;
        private readonly IStreamApiConfigurationService streamApiConfigurationService;
        private readonly IViewService viewService;

        public Plugin(
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            IRecorderEditorService recorderEditorService,
            IRecordersService recordersService,
            IConfigurationViewRegister configurationViewRegister,
            IFileSerializer fileSerializer,
            IComponentResolver componentResolver,
            IStreamApiConfigurationService streamApiConfigurationService,
            IViewService viewService) : base(pluginVersion, assemblyInfoProvider)
        {
            this.recorderEditorService = recorderEditorService;
            this.recordersService = recordersService;
            this.configurationViewRegister = configurationViewRegister;
            this.fileSerializer = fileSerializer;
            this.componentResolver = componentResolver;
            this.streamApiConfigurationService = streamApiConfigurationService;
            this.viewService = viewService;
        }

        public override void Initialise()
        {
            this.streamApiConfigurationService.RegisterDefaults();
            this.viewService.Register<StreamApiConfigurationEditorView, StreamApiConfigurationEditorViewModel>(Resources.StreamApiConfigurationEditorViewName);
            // The lambda defers resolving IJsonFormatAdapter until the serializer invokes the
            // factory, so no adapter is resolved while Initialise runs.
            this.fileSerializer.Register(Resources.StreamApiConfigurationFileExtension, () => this.componentResolver.Resolve<IJsonFormatAdapter>());
            // The configuration page goes under the category and subcategory that the
            // configuration service exposes, so changing those values there moves the page.
            this.configurationViewRegister.Register<StreamApiConfigurationView, StreamApiConfigurationViewModel>(this.streamApiConfigurationService.ConfigCategory,
                this.streamApiConfigurationService.ConfigSubCategory);
            this.recordersService.Register<Recorder.StreamApiRecorder>(Recorder.StreamApiRecorder.UniqueId, Resources.RecorderName);
            // The editor uses the same UniqueId as the recorder registration above, which links
            // this view to that recorder type. Its short label is a literal, unlike the other
            // names, which come from Resources.
            this.recorderEditorService.Register<StreamApiRecorderView, StreamApiRecorderViewModel>(Recorder.StreamApiRecorder.UniqueId, "STR");
        }
    }
}
