using ZenteRix.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ZenteRix.Api.Core.Diagnostics;
using CoreWCF.Description;
using ZenteRix.Api.Configuration;
using ZenteRix.Automation.Server;
using CoreWCF.Configuration;
using Microsoft.AspNetCore.Http;

namespace ZenteRix.Host
{
    /// <summary>
    /// Configures the HTTP pipeline that hosts the automation services and a plain root page.
    /// Middleware order matters: routing must be added before the endpoints are mapped.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Must match the licence option name exactly; ValidateLicenceOption is looked up by this
        /// string.
        /// </summary>
        private const string LicenceOptionName = "Automation & Platform API";

        // Configure is where we tell the WCF system to build its
        // service dispatchers before the application begins serving requests.
        // The service dispatchers are built once at startup.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseCors(builder =>
            {
                builder.AllowAnyOrigin()
                    .AllowAnyMethod()
                    .AllowAnyHeader();
            });

            app.UseRouting();

            // The licence check runs inside the service-model builder, so the decision is made
            // once, when dispatchers are built. A licence gained later has no effect until
            // restart.
            app.UseServiceModel(builder =>
            {
                var logger = app.ApplicationServices.GetRequiredService<ILogger>();
                var licenceService = app.ApplicationServices.GetRequiredService<ILicenceService>();

                // Only configure Automation server (and therefore start services) if licenced
                var isApiLicenced = licenceService.ValidateLicenceOption(LicenceOptionName);
                if (isApiLicenced)
                {
                    var configurationService = app.ApplicationServices.GetRequiredService<IConfigurationService>();
                    var serviceMetadataBehavior = app.ApplicationServices.GetRequiredService<ServiceMetadataBehavior>();

                    // Only reached when licensed. Otherwise no automation services are registered
                    // and only the root message below is served.
                    AutomationServer.ConfigureAutomationServices<AutomationServiceHost>(builder, logger, configurationService, serviceMetadataBehavior);
                }
                else
                {
                    logger.Information("Automation API Disabled: Not Licenced");
                }
            }
            );

            // The root path responds with a friendly
            // message explaining how to communicate with a WCF service.
            app.UseEndpoints(endpoints =>
            {
                // Any GET to the root path gets a fixed text reply instead of a 404.
                endpoints.MapGet("/", async context =>
                {
                    await context.Response.WriteAsync("Communication with WCF endpoints must be made through a WCF client.");
                });
            });
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // Registers the CoreWCF services that UseServiceModel and the metadata behaviour
            // resolved in Configure depend on.
            services.AddServiceModelServices()
                    .AddServiceModelWebServices()
                    .AddServiceModelMetadata();

            services.AddCors();
        }
    }
}
