/*
 * Root of the dashboard settings: display, options, pages, run-monitor options and servers.
 * HttpClient builds its endpoint from RunMonitor.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	using System.Collections.Generic;

	internal interface IDashboardConfiguration
	{
		IDashboardDisplay Display { get; set; }

		IDashboardOptions Options { get; set; }

		IEnumerable<IDashboardPage> Pages { get; set; }

		IRunMonitorOptions RunMonitor { get; set; }

		IEnumerable<IDashboardServer> Servers { get; set; }

		void SaveSelectedPage(string name);
	}
}
