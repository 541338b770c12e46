// Stand-in for CoreWCF's UseServiceModel (CoreWCF.Primitives): builds the configured services and serves their web endpoints through ASP.NET Core routing (UseRouting must come first when there are web endpoints); net.tcp endpoints are only recorded.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using CoreWCF.Description;
using CoreWCF.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace CoreWCF.Configuration
{
    public static class ServiceModelApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseServiceModel(this IApplicationBuilder app, Action<IServiceBuilder> configureServices)
        {
            var serviceBuilder = new ServiceBuilder();
            configureServices(serviceBuilder);

            var singleInstances = new ConcurrentDictionary<Type, object>();
            object GetInstance(Type serviceType)
            {
                var behavior = serviceType.GetCustomAttribute<ServiceBehaviorAttribute>(true);
                var registered = app.ApplicationServices.GetService(serviceType);
                if (registered != null)
                {
                    return registered;
                }

                if (behavior?.InstanceContextMode == InstanceContextMode.PerCall)
                {
                    return ActivatorUtilities.CreateInstance(app.ApplicationServices, serviceType);
                }

                return singleInstances.GetOrAdd(serviceType, t => ActivatorUtilities.CreateInstance(app.ApplicationServices, t));
            }

            var webEndpoints = serviceBuilder.Endpoints.Where(e => e.WebHttpBehavior != null).ToList();
            if (webEndpoints.Count == 0 && app.ApplicationServices.GetService<ServiceMetadataBehavior>() == null)
            {
                // Only net.tcp endpoints (the watchdog host): nothing to route, so no UseRouting is needed.
                return app;
            }

            app.UseEndpoints(endpoints =>
            {
                foreach (var endpoint in webEndpoints)
                {
                    WebHttpOperationRouter.Map(endpoints, endpoint, () => GetInstance(endpoint.ServiceType));
                }

                var metadataBehavior = app.ApplicationServices.GetService<ServiceMetadataBehavior>();
                if (metadataBehavior != null && metadataBehavior.HttpGetEnabled && metadataBehavior.HttpGetUrl != null)
                {
                    var addresses = webEndpoints.Select(e => e.Address.ToString()).ToArray();
                    // A JSON list of the web endpoint addresses is served at the metadata URL,
                    // where CoreWCF serves WSDL.
                    endpoints.MapGet(metadataBehavior.HttpGetUrl.AbsolutePath, async context =>
                    {
                        context.Response.ContentType = "application/json";
                        await context.Response.WriteAsync(JsonSerializer.Serialize(addresses));
                    });
                }
            });

            return app;
        }
    }
}
