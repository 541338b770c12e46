/*
 * Lets a WebApplication call UseServiceModel directly: a null app throws, the cast routes the
 * callback to the IApplicationBuilder extension, and the same app is returned as IHost.
 */
namespace CoreWCF.Configuration {
    using System;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.Hosting;


    internal static class WebApplicationExtensions
    {
        public static IHost UseServiceModel(this WebApplication app, Action<IServiceBuilder> configureServices)
        {
            _ = app ?? throw new ArgumentNullException(nameof(app));
            ((IApplicationBuilder)app).UseServiceModel(configureServices);
            return app;
        }
    }
}
