/*
 * Factory that hands out IExportController instances by asking the injected component resolver on
 * each Create call, so instance lifetime follows the resolver's registration.
 */
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Interfaces;

namespace ZenteRix.Plugins.ExportData.Factories
{
    internal sealed class ExportControllerFactory : IExportControllerFactory
    {
        private readonly IComponentResolver componentResolver;

        public ExportControllerFactory(IComponentResolver componentResolver)
        {
            this.componentResolver = componentResolver;
        }
        public IExportController Create()
        {
            return componentResolver.Resolve<IExportController>();
        }
    }
}
