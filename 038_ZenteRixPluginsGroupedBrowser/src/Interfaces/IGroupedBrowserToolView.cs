using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	/// <summary>
	/// The parameter browser shown as a tool window by the plug-ins that host the grouped browser.
	/// </summary>
	public interface IGroupedBrowserToolView : IView
	{
	}
}
