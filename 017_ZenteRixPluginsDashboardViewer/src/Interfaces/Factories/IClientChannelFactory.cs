/*
 * Creates a client channel for a server address and port.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using Communication;

	internal interface IClientChannelFactory
	{
		IClientChannel Create(string serverIpAddress, int serverPort);
	}
}
