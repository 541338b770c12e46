/*
 * Browser item for a processor, exposing its argument count.
 */
namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IProcessorBrowserGroupItem : IBrowserGroupItem
	{
		int ArgumentCount { get; }
	}
}
