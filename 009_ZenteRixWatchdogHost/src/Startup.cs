/*
 * Hosts the CoreWCF service model in ASP.NET Core: ConfigureServices registers its services, and
 * Configure takes WatchdogServiceHost from dependency injection and lets it add its own services
 * and endpoints.
 */
using CoreWCF;
using CoreWCF.Configuration;
using ZenteRix.WatchdogHost.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ZenteRix.WatchdogHost
{
	public class Startup
	{
		public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
		{
			// GetRequiredService throws if WatchdogServiceHost has not been registered.
			var watchdogService = app.ApplicationServices.GetRequiredService<WatchdogServiceHost>();
			app.UseServiceModel(builder => watchdogService.ConfigureServiceAndEndpoints(builder));
		}

		public void ConfigureServices(IServiceCollection services)
		{
			services.AddServiceModelServices();
		}
	}
}
