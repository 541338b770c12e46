/*
 * Contract for one server connection: status with timestamp and change event, version, parameter
 * set, and start and stop.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication
{
	using System;
    using System.Collections.Generic;
    using Models;

	internal interface IServerConnection : IDisposable
	{
		event EventHandler StatusUpdated;

		DateTime LastStatusUpdate { get; }

        IDashboardServer Server { get; }

        string Status { get; set; }

		string Version { get; set; }

        void SetParameters(IList<string> parameters);

		void Start();
		
		void Stop();
	}
}
