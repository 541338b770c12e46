namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	/// <summary>
	/// Constant controller: general, global and per-session groups of constants.
	/// </summary>
	public interface IConstantBrowserController : IGroupedBrowserController
	{
	}
}
