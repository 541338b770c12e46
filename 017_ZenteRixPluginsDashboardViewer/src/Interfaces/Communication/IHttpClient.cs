/*
 * Contract for sending typed run-monitor requests over HTTP. SetConnectionDetails must be called
 * before requests take effect.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication
{
	using System.Threading.Tasks;
	using RunMonitor;

	internal interface IHttpClient
	{
		Task<TResponse> MakeRequestAsync<TRequest, TResponse>(TRequest request) where TRequest : IRunMonitorRequest where TResponse : IRunMonitorResponse;

		void SetConnectionDetails(string ipAddress, int port);
	}
}
