/*
 * Builds a live session for a key from parameter data; the stale time defaults to 0 milliseconds.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using System.Collections.Generic;
	using Api.Data.Sessions;

	internal interface ILiveSessionFactory
	{
		IDashboardLiveSession Create(string sessionKey, IEnumerable<IDashboardParameterData> parameterData, int sessionStaleTimeMs = 0);
	}
}
