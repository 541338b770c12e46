/*
 * Creates parameter data for a name with a stale time in milliseconds.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using Api.Data.Sessions;

	internal interface IParameterDataFactory
	{
		IDashboardParameterData Create(string name, int staleTimeMs);
	}
}
