using Autofac;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayFactory"/> over the program's container: resolves the view model or view type
    /// registered for the display type (plug-in modules register these types with the container).
    /// </summary>
    public sealed class DisplayFactory : IDisplayFactory
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly IDisplayRegistry displayRegistry;

        public DisplayFactory(ILifetimeScope lifetimeScope, IDisplayRegistry displayRegistry)
        {
            this.lifetimeScope = lifetimeScope;
            this.displayRegistry = displayRegistry;
        }

        public object CreateViewModel(string displayType)
        {
            var registration = displayRegistry.GetRegistration(displayType);
            if (registration == null)
            {
                return null;
            }

            return lifetimeScope.ResolveOptional(registration.ViewModelType);
        }

        public object CreateDisplay(string displayType)
        {
            var registration = displayRegistry.GetRegistration(displayType);
            if (registration == null)
            {
                return null;
            }

            return lifetimeScope.ResolveOptional(registration.ViewType);
        }
    }
}
