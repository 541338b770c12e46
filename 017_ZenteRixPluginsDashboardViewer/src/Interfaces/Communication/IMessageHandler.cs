/*
 * Contract for dispatching decoded messages to the dashboard service that is assigned once.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication
{
	using Messages;
	using Services;
	using Viewer.Communication;

	internal interface IMessageHandler
	{
		IDashboardService DashboardService { get; set; }

		void ProcessMessage(MessageType messageType, DashboardProtocolStream messageStream, string ipAddress);
	}
}
