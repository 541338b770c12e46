/*
 * Holds the status text reported by a server; a null status is rejected at construction.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages
{
	using System;

	internal sealed class ServerStatusMessage
	{
		private readonly string status;

		public ServerStatusMessage(string status)
		{
			if (status == null)
			{
				throw new ArgumentNullException(nameof(status));
			}

			this.status = status;
		}

		public string Status => this.status;

		public override string ToString()
		{
			return $"ServerStatusMessage(Status: {this.status})";
		}
	}
}
