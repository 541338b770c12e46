/*
 * Tells Autofac how to build the Stream API recorder's components: logging adapters, reader and
 * recorder factories, the configuration services, repository, store and editor parts, and finally
 * the Plugin itself. Load maps each concrete type to the interface that consumers resolve it by.
 * Plugin's constructor dependencies, such as IStreamApiConfigurationService, come from these
 * registrations.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.Recorders.Common.Helpers;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.StreamApiConfigurationEditor;
using ZenteRix.Plugins.StreamApiRecorder.Helpers;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using System.ComponentModel.Composition;

namespace ZenteRix.Plugins.StreamApiRecorder
{
    /// <summary>
    /// The module is exported under IModule rather than its own type, so MEF importers that ask for
    /// IModule find it.
    /// </summary>
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // SecuILoggerToAtlasILogger is registered in two separate calls, once for ILogger and
            // once for ISecuLoggerToAtlasLogger, so either interface resolves to this adapter.
            builder.RegisterType<SecuILoggerToAtlasILogger, ILogger> ();
            builder.RegisterType<SecuILoggerToAtlasILogger, ISecuLoggerToAtlasLogger>();
            builder.RegisterType<SupportLibLoggerToAtlasLogger, ISupportLibLogger> ();
            builder.RegisterType<SqlRaceRecorderFactory, ISqlRaceRecorderFactory> ();
            builder.RegisterType<ReaderModuleFactory, IReaderModuleFactory> ();

            // The configuration services, view model, repository, persistence service and store
            // use RegisterSingleInstance rather than the RegisterType used for the logging
            // adapters and factories above.
            builder.RegisterSingleInstance<StreamApiConfigurationService, IStreamApiConfigurationService>();
            builder.RegisterSingleInstance<StreamApiConfigurationEditorService, IStreamApiConfigurationEditorService>();

            builder.RegisterSingleInstance<PartitionMappingViewModel, IPartitionMappingViewModel >();
            builder.RegisterSingleInstance<StreamApiConfigurationRepository, IStreamApiConfigurationRepository>();
            builder.RegisterSingleInstance<StreamApiConfigurationPersistenceService, IStreamApiConfigurationPersistenceService>();
            builder.RegisterSingleInstance<StreamApiConfigurationStore, IStreamApiConfigurationStore>();
            // These two have no interface, so consumers must request the concrete editor view
            // model and view classes. Plugin.Initialise registers this same view and view model
            // pair with the view service.
            builder.RegisterSingleInstance<StreamApiConfigurationEditorViewModel>();
            builder.RegisterSingleInstance<StreamApiConfigurationEditorView>();
            
            // Plugin is resolved as IAtlasRecorderPlugin. Each of its constructor parameters must
            // have a registration in the container, or Autofac throws when it tries to resolve
            // Plugin.
            builder.RegisterType<Plugin, IAtlasRecorderPlugin>();
        }
    }
}
