/*
 * Routes decoded dashboard messages to the dashboard service. Processing is held back until
 * DashboardService has been assigned. A semaphore created with count zero blocks every
 * ProcessMessage call until the setter releases it once. After that, each call takes the single
 * permit and returns it, so at most one message is processed at a time. ReadAndProcessMessage
 * decodes by message type through IClientProtocol and forwards the result to the service, keyed by
 * the sender's IP address. Batches are unpacked by recursing into the same method. Metrics count
 * one received message per top-level call that succeeds.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
    using System;
    using System.IO;
    using System.Threading;
    using Api.Core.Diagnostics;
    using Api.Diagnostics;
    using Interfaces.Communication;
    using Interfaces.Communication.Messages;
    using Interfaces.Metrics;
    using Interfaces.Services;
    using Metrics;

	internal sealed class MessageHandler : IMessageHandler
	{
		private readonly ILogger logger;
		private readonly IClientProtocol clientProtocol;
		private readonly IMetricPerSecondTimers metricPerSecondTimers;
		private readonly IAtlasMetrics metrics;
		private readonly object lockObject = new object();
		/// <summary>
		/// Initial count 0 with a maximum of 1, so it works as a one-time gate and as a mutex. A
		/// second Release while the permit is already free would throw SemaphoreFullException.
		/// </summary>
		private readonly Semaphore dashboardServiceAvailable = new Semaphore(0, 1);

		private IDashboardService dashboardService;

		public MessageHandler(ILogger logger, IClientProtocol clientProtocol, IAtlasMetrics metrics, IMetricPerSecondTimers metricPerSecondTimers)
		{
			this.logger = logger;
			this.clientProtocol = clientProtocol;
			this.metrics = metrics;
			this.metricPerSecondTimers = metricPerSecondTimers;

			if (this.metrics.IsMetricsEnabled)
			{
				this.metricPerSecondTimers.Initialise();
			}
		}

		public IDashboardService DashboardService
		{
			get
			{
				lock (this.lockObject)
				{
					return this.dashboardService;
				}
			}
			// The service can be set only once; a second assignment throws. That ensures the
			// single Release that opens the gate happens only once.
			set
			{
				lock (this.lockObject)
				{
					if (this.dashboardService != null)
					{
						throw new InvalidOperationException("DashboardService already set");
					}
					this.dashboardService = value;
					this.dashboardServiceAvailable.Release();
				}
			}
		}

		public void ProcessMessage(MessageType messageType, DashboardProtocolStream messageStream, string ipAddress)
		{
			// Block any attempt to process a message until the DashboardService instances has been set.
			this.dashboardServiceAvailable.WaitOne();
			try
			{
				this.ReadAndProcessMessage(messageType, messageStream, ipAddress);

				// Counting happens only after processing succeeds, and a batch counts as one
				// message however many sub-messages it holds.
				if (this.metrics.IsMetricsEnabled)
				{
					this.metricPerSecondTimers.IncrementMessageReceivedCount();
					this.metrics.Increment(MetricCounterDefinitions.DashboardMessagesReceivedCount);
				}
			}
			finally
			{
				// Returning the permit in finally keeps later messages from blocking forever after
				// a processing exception.
				this.dashboardServiceAvailable.Release();
			}
		}

		private void ReadAndProcessMessage(MessageType messageType, DashboardProtocolStream messageStream, string ipAddress)
		{
			try
			{
				switch (messageType)
				{
					case MessageType.Version:
						{
							var versionMessage = this.clientProtocol.DeserializeVersionMessage(messageStream);
							this.DashboardService.SetServerVersion(ipAddress, versionMessage.ProductVersion);
							break;
						}
					case MessageType.ServerStatus:
						{
							var serverStatusMessage = this.clientProtocol.DeserializeServerStatusMessage(messageStream);
							this.DashboardService.SetServerStatus(ipAddress, serverStatusMessage.Status);
							break;
						}
					case MessageType.SessionStatus:
						{
							var sessionStatusMessage = this.clientProtocol.DeserializeSessionStatusMessage(messageStream);
							this.DashboardService.UpdateSessionStatus(ipAddress, sessionStatusMessage);
							break;
						}
					case MessageType.ParameterData:
						{
							var parameterDataMessage = this.clientProtocol.DeserializeParameterDataMessage(messageStream);
							this.DashboardService.UpdateParameterData(ipAddress, parameterDataMessage.Data);
							break;
						}
					case MessageType.Batch:
						{
							// Sub-messages recurse directly into ReadAndProcessMessage, not
							// ProcessMessage, because waiting on the semaphore again while holding
							// its only permit would deadlock.
							this.clientProtocol.DeserializeBatchMessage(messageStream, (type, subStream) => this.ReadAndProcessMessage(type, subStream, ipAddress));
							break;
						}
					default:
						// ErrorMessage, ParameterRequest and Laps are not handled here, so they
						// also end in this exception.
						throw new IOException("Invalid message type");
				}
			}
			catch (Exception e)
			{
				this.logger.Error("Error processing message of type {0} from {1}\n{2}", messageType, ipAddress, e.ToString());
				// The error is logged and rethrown at each nesting level, so a failing sub-message
				// inside a batch is logged once by its own call and once by each enclosing batch
				// call.
				throw;
			}
		}
	}
}
