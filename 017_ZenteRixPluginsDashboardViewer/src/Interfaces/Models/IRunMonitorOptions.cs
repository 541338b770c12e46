namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	/// <summary>
	/// RunMonitor IPAddress and Port are what HttpClient uses to build its request URI.
	/// </summary>
	internal interface IRunMonitorOptions
	{
		string CarParameter { get; set; }

		string DriverParameter { get; set; }

		string IPAddress { get; set; }

		int Port { get; set; }

		int StatusActiveIconIndex { get; set; }

		int StatusInactiveIconIndex { get; set; }

		int StatusOverdueSessionIconIndex { get; set; }

		int StatusMissingSessionIconIndex { get; set; }

		int StatusNotEvaluatedIconIndex { get; set; }

        string StatusParameter { get; set; }

		int StatusPendingSessionIconIndex { get; set; }

		int StatusSessionTimeOutOfSyncIconIndex { get; set; }

		int StatusUnknownPositionIconIndex { get; set; }
	}
}
