// Stand-in for CoreWCF's IServiceCollection extensions (CoreWCF.Primitives, CoreWCF.WebHttp): registers what UseServiceModel and its callers resolve.
using CoreWCF.Description;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace CoreWCF.Configuration
{
    public static class ServiceModelServiceCollectionExtensions
    {
        public static IServiceCollection AddServiceModelServices(this IServiceCollection services)
        {
            // Adds only routing, unlike CoreWCF, which registers its runtime.
            services.AddRouting();
            return services;
        }

        public static IServiceCollection AddServiceModelWebServices(this IServiceCollection services)
        {
            services.AddRouting();
            return services;
        }

        public static IServiceCollection AddServiceModelMetadata(this IServiceCollection services)
        {
            services.TryAddSingleton<ServiceMetadataBehavior>();
            return services;
        }
    }
}
