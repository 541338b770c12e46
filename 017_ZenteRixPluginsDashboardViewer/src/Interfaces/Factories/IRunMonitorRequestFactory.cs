/*
 * Creates the car status and ping requests sent to the run monitor.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using RunMonitor;

	internal interface IRunMonitorRequestFactory
	{
		ICarStatusRequest CreateCarStatusRequest();

		IPingRequest CreatePingRequest();
	}
}
