/*
 * Owns a single client channel to one dashboard server and tracks its status and version. Start
 * builds a ClientChannel from the server's address and port and the current parameter list. Stop
 * disposes that channel, and Started is true only while the channel is non-null. SetParameters
 * replaces the list and restarts, because the list is handed over only when a channel is built.
 * Each Status change stamps the time and raises StatusUpdated. Disposal stops the channel.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
	using System;
	using System.Collections.Generic;
	using Api;
	using Api.Core.Diagnostics;
	using Api.Core.System;
	using Interfaces.Communication;
	using Interfaces.Models;
	using Properties;

	internal sealed class ServerConnection : DisposableBase, IServerConnection
	{
		private readonly IAssemblyInfoProvider assemblyInfoProvider;
		private readonly IClientProtocol clientProtocol;
		private readonly ILogger logger;
		private readonly IMessageHandler messageHandler;
		private readonly ITimeProvider timeProvider;

        private IClientChannel channel;
		private string status;
	    /// <summary>
	    /// The list starts empty, so a channel started before SetParameters asks for no parameters.
	    /// </summary>
	    private IList<string> parameters = new List<string>();

        public ServerConnection(ILogger logger, IClientProtocol clientProtocol, IMessageHandler messageHandler, IDashboardServer server, ITimeProvider timeProvider, IAssemblyInfoProvider assemblyInfoProvider)
		{
			this.logger = logger;
			this.clientProtocol = clientProtocol;
			this.messageHandler = messageHandler;
			this.Server = server;
			this.timeProvider = timeProvider;
			this.assemblyInfoProvider = assemblyInfoProvider;

			this.Status = Resources.ServerStatusNotConnected;
			this.Version = Resources.ServerVersionUnknown;
		}

		public event EventHandler StatusUpdated;

		public DateTime LastStatusUpdate { get; private set; }

		public IDashboardServer Server { get; }

		private bool Started => this.channel != null;

		public string Status
		{
			get
			{
				return this.status;
			}
			// Assignment raises StatusUpdated even when the value is unchanged. Because the
			// constructor also sets Status, LastStatusUpdate reflects construction time from the
			// start.
			set
			{
				this.status = value;
				this.LastStatusUpdate = this.timeProvider.Now;
				this.StatusUpdated?.Invoke(this, EventArgs.Empty);
			}
		}

		public string Version { get; set; }

		public void SetParameters(IList<string> parameters)
		{
		    if (parameters == null)
		    {
		        throw new System.ArgumentNullException("parameters", "parameters cannot be null, but can be empty");
		    }

            // The list is copied so that changes made by the caller afterwards do not affect later
            // restarts.
            this.parameters = new List<string>(parameters);
		    this.Stop();
            this.Start();
		}

		public void Start()
		{
			// Starting while a channel is already running disposes it first, so there is never
			// more than one live channel.
			if (this.Started)
			{
				this.Stop();
			}

			try
			{
                this.channel = new ClientChannel(this.logger, this.clientProtocol, this.messageHandler, this.Server.IPAddress, this.Server.Port, this.parameters, this.assemblyInfoProvider);
                this.logger.Debug("Created new ClientChannel connected to {0}:{1}", this.Server.IPAddress, this.Server.Port);
            }
            catch (Exception e)
            {
                this.logger.Error("ServerConnection.Start: Exception", e);
            }
		}

		public void Stop()
		{
            if (this.Started)
            {
                try
                {
                    this.channel.Dispose();
                    this.logger.Debug("Disposed ClientChannel");
                }
                catch (Exception e)
                {
                    this.logger.Error("ServerConnection.Stop: Exception", e);
                }
                finally
                {
                    // Clearing the reference in finally marks the connection stopped even if
                    // Dispose throws.
                    this.channel = null;
                }
            }
		}

		protected override void OnDisposeManagedResources()
		{
			this.Stop();
		}
	}
}
