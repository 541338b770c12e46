/*
 * Creates a connection for a given dashboard server.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication
{
	using Models;

	internal interface IServerConnectionFactory
	{
		IServerConnection Create(IDashboardServer server);
	}
}
