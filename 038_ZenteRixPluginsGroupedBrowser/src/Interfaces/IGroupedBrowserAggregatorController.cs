/*
 * Browser controller that takes other browser controllers by registration and has settable filter
 * text.
 */
namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IGroupedBrowserAggregatorController : IGroupedBrowserController
	{
		void RegisterBrowserController(IGroupedBrowserController controller);
		string FilterText { get; set;  }
	}
}
