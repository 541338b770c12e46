using Autofac;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Client.Presentation.Displays;

namespace ZenteRix.Client.Presentation
{
    /// <summary>
    /// Registers the client's presentation services: the display registry and the display factory.
    /// </summary>
    public sealed class ClientPresentationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DisplayRegistry>().As<IDisplayRegistry>().SingleInstance();
            builder.RegisterType<DisplayFactory>().As<IDisplayFactory>().SingleInstance();
        }
    }
}
