using Autofac;
using PRIDETIX.SqlRace.Domain.Services;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Search;
using IAutomationServicesRegistry = ZenteRix.Automation.Api.IAutomationServicesRegistry;
using ZenteRix.Client.Platform.Automation;
using ZenteRix.Client.Platform.AxisMapping;
using ZenteRix.Client.Platform.Search;
using ZenteRix.Client.Platform.Configuration;
using ZenteRix.Client.Platform.Data;
using ZenteRix.Client.Platform.Data.Events;
using ZenteRix.Client.Platform.Data.Functions;
using ZenteRix.Client.Platform.Diagnostics;
using ZenteRix.Client.Platform.Data.ParameterDataAccess;
using ZenteRix.Client.Platform.Recorders;
using ZenteRix.Platform.Recorders;
using ZenteRix.Api.Recorders;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Platform.Diagnostics.AppInsights;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Platform.Serialization;

namespace ZenteRix.Client.Platform
{
    /// <summary>
    /// Registers the client's UI-free platform services that the bootstrapper does not register itself.
    /// </summary>
    public sealed class ClientPlatformModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Most services here are single instances shared across the whole container; the two
            // without SingleInstance get a new instance on every resolve.
            builder.RegisterType<TelemetryClient>().As<ITelemetryClient>().SingleInstance();
            builder.RegisterType<SessionService>().As<ISessionService>().SingleInstance();
            builder.RegisterType<SessionReferenceService>().As<ISessionReferenceService>().SingleInstance();
            // Fully qualified because the using list does not bring this interface's namespace
            // into scope.
            builder.RegisterType<SessionMarkerService>().As<ZenteRix.Api.Services.ISessionMarkerService>().SingleInstance();
            builder.RegisterType<SessionLoadRequestFactory>().As<ISessionLoadRequestFactory>().SingleInstance();
            builder.RegisterType<SessionSummaryFactory>().As<ISessionSummaryFactory>().SingleInstance();
            builder.RegisterType<SessionUnloadRequestFactory>().As<ISessionUnloadRequestFactory>().SingleInstance();
            builder.RegisterType<TransientDataSourceFactory>().As<ITransientDataSourceFactory>().SingleInstance();
            // One registration under two interfaces, so both resolve to the same shared instance.
            builder.RegisterType<FileSessionWatcherService>().As<IFileSessionWatcherService>().As<IFileSessionService>().SingleInstance();
            builder.RegisterType<SessionSummaryService>().As<ISessionSummaryService>().SingleInstance();
            builder.RegisterType<SetNumberProvider>().As<ISetNumberProvider>().SingleInstance();
            builder.RegisterType<SessionBrowserController>().As<ISessionBrowserController>().SingleInstance();
            builder.RegisterType<LiveSessionLoadManager>().As<ILiveSessionLoadManager>().SingleInstance();
            builder.RegisterType<DataConnectionController>().As<IDataConnectionController>().SingleInstance();
            builder.RegisterType<ServiceConnectionController>().As<IServiceConnectionController>().SingleInstance();
            builder.RegisterType<ProgressSessionProcessingStatusUpdateFactory>().As<IProgressSessionProcessingStatusUpdateFactory>().SingleInstance();
            builder.RegisterType<PdaService>().As<IPdaService>().SingleInstance();
            builder.RegisterType<SessionExportService>().As<ISessionExportService>().SingleInstance();
            builder.RegisterType<SessionSourceTypeProvider>().As<ISessionSourceTypeProvider>().SingleInstance();
            builder.RegisterType<DbEngineRepository>().As<IDbEngineRepository>().SingleInstance();
            builder.RegisterType<EventDefinitionProvider>().As<IEventDefinitionProvider>().SingleInstance();
            builder.RegisterType<EventDataProvider>().As<IEventDataProvider>().SingleInstance();
            // No SingleInstance: every consumer gets its own filter service, so filter state is
            // not shared.
            builder.RegisterType<EventFilterService>().As<IEventFilterService>();
            builder.RegisterType<SessionEventService>().As<ISessionEventService>().SingleInstance();
            builder.RegisterType<TransientDataService>().As<ITransientDataService>().SingleInstance();
            builder.RegisterType<FunctionService>().As<IFunctionService>().SingleInstance();
            builder.RegisterType<SessionQueryService>().As<ISessionQueryService>().SingleInstance();
            builder.RegisterType<AutomationServicesRegistry>().As<IAutomationServicesRegistry>().SingleInstance();
            builder.RegisterType<PreviewFeaturesConfigurationService>().As<IPreviewFeaturesConfigurationService>().SingleInstance();
            builder.RegisterType<DatabaseConnectionConfigurationService>().As<IDatabaseConnectionConfigurationService>().SingleInstance();
            builder.RegisterType<RecordersService>().As<IRecordersService>().SingleInstance();
            builder.RegisterType<RecordersMappingManager>().As<IRecordersMappingManager>().SingleInstance();
            // As a single instance it is built from the root scope, so the ILifetimeScope it
            // receives is the root and the mappings it resolves live there.
            builder.RegisterType<XAxisMappingsController>().As<IXAxisMappingsController>().SingleInstance();
            builder.RegisterType<DefaultXAxisMappingProvider>().As<IDefaultXAxisMappingProvider>().SingleInstance();
            builder.RegisterType<AutoFitHelper>().As<IAutoFitHelper>().SingleInstance();
            builder.RegisterType<DistanceModeSettingService>().As<IDistanceModeSettingService>().SingleInstance();
            builder.RegisterType<DistanceModeConfigurationService>().As<IDistanceModeConfigurationService>().SingleInstance();
            // Built by this lambda with no arguments rather than by constructor resolution, so the
            // container supplies it nothing.
            builder.Register(c => new ProfilingService()).As<IProfilingService2>().SingleInstance();
            builder.RegisterType<JsonFileSerializer>().As<IFileSerializer>().SingleInstance();
            // No SingleInstance: a new adapter is made for each resolve.
            builder.RegisterType<JsonFormatAdapter>().As<IJsonFormatAdapter>();
        }
    }
}
