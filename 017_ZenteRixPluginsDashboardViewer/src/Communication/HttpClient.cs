/*
 * Sends run-monitor requests to one HTTP endpoint as JSON POST bodies and turns the JSON reply
 * into the response type. SetConnectionDetails must run first; until then IsEnabled is false and
 * MakeRequestAsync returns default without touching the network. Every failure path returns
 * default(TResponse): a null response stream, malformed JSON, or an IO, web or other exception.
 * Callers must therefore treat a default result as "no answer". Web errors increment a metrics
 * counter, while JSON and unexpected errors are logged.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
    using System.Threading.Tasks;
    using Adapters;
	using Api.Core.Diagnostics;
	using Api.Diagnostics;
	using Interfaces.Communication;
	using Interfaces.RunMonitor;
	using Interfaces.Services;
	using Metrics;
	using Newtonsoft.Json;

	internal sealed class HttpClient : IHttpClient
	{
		private readonly IDashboardService dashboardService;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
		
		private string requestUri;

		public HttpClient(IDashboardService dashboardService, IAtlasMetrics metrics, ILogger logger)
		{
			this.dashboardService = dashboardService;
			this.metrics = metrics;
            this.logger = logger;
		}

		public bool IsEnabled { get; private set; }

		public async Task<TResponse> MakeRequestAsync<TRequest, TResponse>(TRequest request) where TRequest : IRunMonitorRequest where TResponse : IRunMonitorResponse
		{
			// The gate keeps requests from being built with a null requestUri before connection
			// details exist.
			if (!this.IsEnabled)
			{
				return default(TResponse);
			}

			var webRequest = (HttpWebRequest)WebRequest.Create(this.requestUri);
			var data = JsonConvert.SerializeObject(request);
			byte[] dataBytes = Encoding.UTF8.GetBytes(data);

			webRequest.Method = "POST";
			webRequest.ContentType = "application/json; charset=UTF-8";
			webRequest.Accept = "application/json";
		    webRequest.UserAgent = "Example Telemetry DashBoardViewer";
			// The content length is the UTF-8 byte count, not the string length; a non-ASCII
			// character such as "é" takes two bytes.
			webRequest.ContentLength = dataBytes.Length;


			try
			{
				// The request stream must be written and disposed before GetResponseAsync, which
				// completes and sends the request.
				using (Stream stream = await webRequest.GetRequestStreamAsync())
				{
					await stream.WriteAsync(dataBytes, 0, dataBytes.Length);
				}

				using (WebResponse response = await webRequest.GetResponseAsync())
				{
					using (Stream stream = response.GetResponseStream())
					{
						if (stream == null)
						{
							return default(TResponse);
						}

						using (var reader = new StreamReader(stream))
						{

							var responseText = await reader.ReadToEndAsync();

							try
							{
								// A body that parses as JSON but lacks fields yields a partly
								// filled object rather than an error.
								TResponse responseData = JsonConvert.DeserializeObject<TResponse>(responseText);
								return responseData;
							}
							catch (JsonReaderException e)
							{
                                this.logger.Error("Error parsing JSON response.", e);
								return default(TResponse);
							}

						}
					}
				}
			}
			catch (IOException)
			{

			}
			catch (WebException )
			{
				// Only WebException, which covers non-success HTTP statuses and connection
				// failures, is counted in metrics; it is not logged.
				this.metrics.Increment(MetricCounterDefinitions.HttpWebRequestErrorCount);
			}
            catch (Exception ex)
            {
                this.logger.Error("Error in HttpClient.MakeRequestAsync():", ex);
            }

			return default(TResponse);
		}

		public void SetConnectionDetails(string ipAddress, int port)
		{
			this.requestUri = $"http://{this.dashboardService.Configuration.RunMonitor.IPAddress}:{this.dashboardService.Configuration.RunMonitor.Port}";
			this.IsEnabled = true;
		}
	}
}
