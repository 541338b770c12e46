/*
 * A configured server entry. ServerConnection passes its IPAddress and Port to each ClientChannel
 * it builds.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	internal interface IDashboardServer
	{
		bool Default { get; set; }

		string IPAddress { get; set; }

		string Name { get; set; }

		int Port { get; set; }

		string UniqueName { get; set; }
	}
}
