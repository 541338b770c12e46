/*
 * Adds a UseServiceModel overload for WebApplication that returns the app as an IHost so calls can
 * be chained.
 */
using CoreWCF;
using CoreWCF.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace CoreWCF.Configuration
{
    internal static class WebApplicationExtensions
    {
        /// <summary>
        /// Throws ArgumentNullException on a null app. The cast selects the IApplicationBuilder
        /// overload and not this method.
        /// </summary>
        public static IHost UseServiceModel(this WebApplication app, System.Action<IServiceBuilder> configureServices)
        {
            if (app == null)
            {
                throw new System.ArgumentNullException(nameof(app));
            }

            ((IApplicationBuilder)app).UseServiceModel(configureServices);

            return app;
        }
    }
}
