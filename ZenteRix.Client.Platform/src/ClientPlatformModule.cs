using Autofac;
using ZenteRix.Api.Data.Sessions;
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
            builder.RegisterType<TelemetryClient>().As<ITelemetryClient>().SingleInstance();
            builder.RegisterType<SessionService>().As<ISessionService>().SingleInstance();
            builder.RegisterType<JsonFileSerializer>().As<IFileSerializer>().SingleInstance();
        }
    }
}
