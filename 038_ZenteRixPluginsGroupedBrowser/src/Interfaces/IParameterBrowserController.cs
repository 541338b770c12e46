/*
 * Parameter browser controller contract with switches for showing functions, slow-row and virtual
 * parameters, and a session setter.
 */
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IParameterBrowserController : IGroupedBrowserController
	{
		bool ShowFunctions { get; set; }
		bool ShowSlowRowParameters { get; set; }
		bool ShowVirtualParameters { get; set; }

		void SetSelectedSession(ICompositeSessionController selectedSession);
	}
}
