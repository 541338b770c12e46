namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	/// <summary>
	/// Processor (function) controller: groups of processors from the function service.
	/// </summary>
	public interface IProcessorBrowserController : IGroupedBrowserController
	{
	}
}
