/*
 * Behaviour settings for the dashboard. They cover timeouts, grid locking limits, sort timer
 * interval, selected page and driver initials.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	internal interface IDashboardOptions
	{
		int ClosedSessionDisplayTimeout { get; set; }

		int LiveSessionLastUpdateDisplayTimeout { get; set; }

		bool LockGrids { get; set; }
		
		int LockGridsMaxSessions { get; set; }

		string LockGridsParameter { get; set; }

		string SelectedPage { get; set; }

		int SortGridTimerInterval { get; set; }

		string DriverInitials { get; set; }
	}
}
